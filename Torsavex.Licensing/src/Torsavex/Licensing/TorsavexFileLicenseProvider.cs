/*
 * Finds and validates license keys for a component type. GetLicense first tries a key already held
 * by the license context and falls back to reading a license file; it then saves the key that
 * produced a license back into the context. Files are looked for in a fixed order: an embedded
 * resource, the static LicenseFile path, the path held in the named environment variable, and then
 * assembly-named .lic variants in each search directory and in the type's module directory. Each
 * existing file raises LicenseFileFound, and handlers can set Skip to pass over it. The static
 * settings are shared by all provider instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace Torsavex.Licensing
{
	/// <summary>
	/// Event data for one existing candidate file; setting Skip makes the search move on to the
	/// next candidate.
	/// </summary>
	public class LicenseFileFoundEventArgs : EventArgs
	{
		#region Public Properties

		public bool Skip { get; set; }

		public string LicenseFilePath { get; }

		#endregion Public Properties

		#region Constructors

		public LicenseFileFoundEventArgs(string licenseFilePath)
		{
			if (licenseFilePath == null)
				throw new ArgumentNullException(nameof(licenseFilePath));

			LicenseFilePath = licenseFilePath;
		}
		#endregion Constructors
	}

	public class TorsavexFileLicenseProvider : ILicenseProvider
	{
		#region Public Static Properties

		public static string[] SearchDirectories { get; set; }

		public static string LicenseFile { get; set; }

		public static string EnvironmentVariable { get; set; }

		#endregion Public Static Properties

		#region Public Properties

		/// <summary>
		/// When set, it is assigned to each loaded LicenseChecks before validation; when null, the
		/// loaded object is left unchanged.
		/// </summary>
		public ILicenseFactory LicenseFactory { get; set; }

		#endregion Public Properties

		#region Public Events

		public event EventHandler<LicenseFileFoundEventArgs> LicenseFileFound;

		#endregion Public Events

		#region Constructors

		public TorsavexFileLicenseProvider()
		{ }


		public TorsavexFileLicenseProvider(ILicenseFactory factory)
		{
			if (factory == null)
				throw new ArgumentNullException(nameof(factory));

			LicenseFactory = factory;
		}
		#endregion Constructors

		#region Public Virtual Methods

		public virtual ILicense GetLicense(ILicenseContext context, Type type, object instance)
		{
			ILicense license = null;
			try
			{
				var licenseContextKey = context.LoadLicenseKey(type);

				if (licenseContextKey != null)
					license = ValidateLicenseKey(licenseContextKey, context, type, instance);

				// Runs when the context held no key or its key produced no license.
				if (license == null)
				{
					// GetLicenseFileStream throws FileNotFoundException when nothing is found, and
					// the catch below wraps that exception.
					using (var licenseFileStream = GetLicenseFileStream(context, type))
						licenseContextKey = new StreamReader(licenseFileStream).ReadToEnd();
					if (licenseContextKey != null)
						license = ValidateLicenseKey(licenseContextKey, context, type, instance);
				}

				// Stores whichever key produced the license, whether it came from the context or
				// from the file.
				if (license != null)
					context.SaveLicenseKey(type, licenseContextKey);
			}
			catch (Exception e)
			{
				// Library exceptions pass through unchanged; any other failure, a missing file
				// included, is wrapped with the type and instance.
				if (e is TorsavexLicenseException)
					throw;

				throw new TorsavexLicenseException(type, instance, e.Message, e);
			}

			return license;
		}


		protected virtual ILicense ValidateLicenseKey(string licenseKey, ILicenseContext context, Type type, object instance)
		{
			return LoadLicense(licenseKey).Validate(licenseKey, context, type, instance);
		}

		/// <summary>
		/// Copying the delegate to a local keeps a handler that unsubscribes between the null check
		/// and the call from causing a null invocation.
		/// </summary>
		protected virtual void OnLicenseFileFound(LicenseFileFoundEventArgs args)
		{
			var handler = LicenseFileFound;

			if (handler != null)
				handler(this, args);
		}

		#endregion Protected Methods
		#region Private Methods

		private LicenseChecks LoadLicense(string licenseKey)
		{
			var license = LicenseChecks.Load(licenseKey);

			if (LicenseFactory != null)
				license.Factory = LicenseFactory;

			return license;
		}

		/// <summary>
		/// Returns the first candidate that exists and is not skipped; the caller owns the stream
		/// and must dispose it.
		/// </summary>
		private Stream GetLicenseFileStream(ILicenseContext context, Type type)
		{
			// First if there is Embed License Resource
			var resourceStream = type.Assembly.GetManifestResourceStream(type.FullName + ".lic");
			// For a type named "MyLib.Widget" the resource looked for is "MyLib.Widget.lic"; this
			// stream is returned without raising LicenseFileFound, so it cannot be skipped.
			if (resourceStream != null)
				return resourceStream;

			// If defined by user try to find that.
			var licenseFileFromProperties = LicenseFile;
			if (!string.IsNullOrEmpty(licenseFileFromProperties))
			{
				if (CheckLicenseFilePathIfExist(licenseFileFromProperties))
					return new FileStream(licenseFileFromProperties, FileMode.Open, FileAccess.Read, FileShare.Read);
			}

			// Second try to find the license key in if environment variable is defined and it has a valid value
			var environmentVariable = EnvironmentVariable;
			if (environmentVariable != null &&
				!string.IsNullOrEmpty(environmentVariable))
			{
				var licenseFileFromEnvironmentVariable = Environment.GetEnvironmentVariable(environmentVariable);

				// An unset variable yields null, which the check rejects.
				if (CheckLicenseFilePathIfExist(licenseFileFromEnvironmentVariable))
					return new FileStream(licenseFileFromEnvironmentVariable, FileMode.Open, FileAccess.Read, FileShare.Read);
			}

			// The Third is to search .lic file with AssemblyName
			var listOfDirsToSearch = new List<string>();

			// User-supplied directories are searched before the type's module directory.
			if (SearchDirectories != null)
				listOfDirsToSearch.AddRange(SearchDirectories);

			var typeModuleLocation = type.GetTypeInfo().Module.FullyQualifiedName;
			if (typeModuleLocation != null)
			{
				var dateTypeAssemblyPath = Path.GetDirectoryName(typeModuleLocation);
				if (dateTypeAssemblyPath != null && dateTypeAssemblyPath.Length > 0)
					listOfDirsToSearch.Add(dateTypeAssemblyPath);
			}

			Exception lastException = null;
			// The assembly's simple name is the base of each file name tried.
			var licExtension = type.GetTypeInfo().Assembly.GetName().Name;

			foreach (var directory in listOfDirsToSearch)
			{
				try
				{
					var licenseFilePath = Path.Combine(directory, licExtension);
					// In directory "C:\app" for assembly "MyLib", the loop tries
					// "C:\app\MyLib.lic", then "MyLib.eval.lic", then "MyLib.dev.lic", and the
					// first one that exists and is not skipped wins.
					string[] lExtentions = { ".lic", ".eval.lic", ".dev.lic" };
					int s = 0;
					string licFilePath = null;

					while (true)
					{
						if (s == lExtentions.Length)
							break;

						var ext = lExtentions[s];
						licFilePath = licenseFilePath + ext;
						if (CheckLicenseFilePathIfExist(licFilePath))
							return new FileStream(licFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
						s++;
					}
				}
				catch (Exception e)
				{
					// An error in one directory, such as an invalid path, is remembered and the
					// search continues; only the last error becomes the inner exception below.
					lastException = e;
				}
			}
			throw new FileNotFoundException("Unable to locate license file.", lastException);
		}

		/// <summary>
		/// True only for a non-empty path to an existing file that no handler marked Skip; the
		/// event is raised only for files that exist.
		/// </summary>
		private bool CheckLicenseFilePathIfExist(string testfile)
		{
			if (string.IsNullOrEmpty(testfile))
				return false;

			if (!File.Exists(testfile))
				return false;

			var eventArg = new LicenseFileFoundEventArgs(testfile);
			OnLicenseFileFound(eventArg);

			if (eventArg.Skip)
				return false;

			return true;
		}
		#endregion Private Methods
	}
}
