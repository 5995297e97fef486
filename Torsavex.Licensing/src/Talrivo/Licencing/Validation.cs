/*
 * Validates XML licences whose root element is Talrivo, checking each child element separately and
 * returning one error-or-success result per child. Validate reads the licence file or takes its
 * text, adds every result to a static list, and returns the first result that matches the feature
 * name. The first Validate call also starts a background check that waits five seconds and then
 * scans every recorded result for expired licences. If any are found, it shows a restriction
 * message and kills the current process. The class is a lazily created singleton whose constructor
 * registers a system-information service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Torsavex.Licensing;

namespace Talrivo.Licencing
{
	public sealed class Validation : ILicensedFeature
	{
		#region Private properties

		private static readonly XmlLicenseManager licenseManager = new XmlLicenseManager();
		private static readonly ISignatureProvider sig = ECDsaSignature.FromKeys("LICENSE_PUBLIC_KEY_PLACEHOLDER", null);
		/// <summary>
		/// Results from every Validate call are added here, so the expiry check sees all licences
		/// validated so far.
		/// </summary>
		private static List<Either<LicencingError, LicencingSucess>> ValidationResults;
		private static Validation _instance;
		#endregion
		
		private bool ExecutedCheckForExpiredLicences = false;

		private Validation()
		{
			
			LicenseServices.Current.AddService(typeof(ISystemInformation), new SystemInformation());
			Validation.ValidationResults = new List<Either<LicencingError, LicencingSucess>>();
		}

		public static Validation Instance
		{
			get
			{
				if(_instance == null)
				{
					// The constructor runs only once here, and it also resets ValidationResults.
					_instance = new Validation();
				}
				return _instance;
			}
		}

		public List<Either<LicencingError, LicencingSucess>> GetAllLicenses(string licenseXml)
		{
			
			licenseManager.SignatureProvider = sig;

			var xmlLicense = XElement.Parse(licenseXml);
			
			// Each child of the Talrivo root is validated on its own as a separate licence.
			if (xmlLicense.DescendantsAndSelf().First().Name != "Talrivo") return new List<Either<LicencingError, LicencingSucess>>() { new LicencingError("Root elemtent has to be <Talrivo>") };
			var s = xmlLicense.Elements().First().ToString();
			// Each child is serialized and validated on its own, so one bad licence does not stop
			// the others from being checked.
			return xmlLicense.Elements().Select(node =>
			{
				var content = node.ToString();
				return TryValidate(content);
			}).ToList();

		}
		public Either<LicencingError, LicencingSucess> Validate(string featureName)
		{
			return LicenceFile.ReadLicenceFile().Match(
				error => error,
				licenceContent => Validate(featureName, licenceContent)
				);
		}

		public Either<LicencingError, LicencingSucess> Validate(string featureName, string licenceContent)
		{
		   	var licenceContents=GetAllLicenses(licenceContent);
			

			//store validations sucesses and errors to this singleton
			licenceContents.ForEach(ValidationResults.Add);


			CheckForExpiredLicences();

			
			// A success matches on an equal product name, but an error matches when its message
			// merely contains the feature name, so an expiry error for "Export" is returned for
			// Validate("Export").
			var validation = licenceContents.FirstOrDefault(licenceSuccess => licenceSuccess.Match(error => error.Message.Contains(featureName),
				success=>success.Licence.Product.Name == featureName
				));
			if (validation == null)
			{
				return new LicencingError($@"Licence not found {featureName}
                    {licenceContents.Where(licence => licence.Match(err => err.Message.Contains(featureName),
				success => false
				)).FirstOrDefault()}");
			}
			return validation;

		}

		private void CheckForExpiredLicences()
		{
			if (ExecutedCheckForExpiredLicences) return;

			// The task is not awaited, and results added during its five-second delay are included
			// in the scan.
			Task.Run(async () =>
		{
            await Task.Delay(5000);
			// Only errors flagged LicenceExpired are kept and cast to LicenseExpiredError, and
			// duplicate feature names are removed.
			var fatalExpiredLicenceFeatureNames = ValidationResults.Where(license => license.Match(err => err.LicenceExpired,
					  _ => false))
			.SelectLeft().Cast<LicenseExpiredError>().Select(x => x.FeatureName).Distinct().ToArray();
			
			if( fatalExpiredLicenceFeatureNames.Count() > 0 )
			{
				new LicenseExpiredRestriction(fatalExpiredLicenceFeatureNames).ShowMessage();
				System.Diagnostics.Process.GetCurrentProcess().Kill();
			}
			
		});
		// The flag is set right after scheduling, so later calls do not start a second check.
		ExecutedCheckForExpiredLicences = true;
		}

		private Either<LicencingError, LicencingSucess> TryValidate(string xml)
		{
			try
			{
				var validated = licenseManager.Validate(xml, null, null);
				RestrictionEnforcment.IfTrial(validated);
				return new LicencingSucess(validated);
			}
			catch (Torsavex.Licensing.TorsavexLicenseException ex)
			{
				
				//if error is expired, license then validate returns license error
				//this is work around for getting name of expired license
				if(ex.Message.Contains("License expired"))
				{
					// The licence text is still parsed so that the expiry error carries the
					// product name that the background check reports.
					var featureName = GetProductNameFromValidXml(xml);
					
					return new LicenseExpiredError(ex.Message, featureName);
				}
				 return new LicencingError(ex.Message +" While "+ xml);
			}
		}

		string GetProductNameFromValidXml(string xml)
		{
			var elementsWithProductKeyword = XElement.Parse(xml).Descendants().Where(x => x.Name == "Product").ToList();
			// The first Product element's first attribute is taken as the name, and First throws
			// if the XML has no Product element.
			return elementsWithProductKeyword.First().FirstAttribute.Value;
		}
		
    }
}
