using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Torsavex.Licensing
{
    /// <summary>
    /// Provides fluent interface extensions for <see cref="ILicense"/> types.
    /// </summary>
    public static class Licenseable
    {
        #region ILicense

        /// <summary>
        /// Specifies that the offline will be used on any kind of assembly.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <returns>The license.</returns>
        public static T ForAnyAssembly<T>(this T license)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            license.Assemblies.Clear();
            license.Assemblies.Add("*, Version=*, Culture=*, PublicKeyToken=*");

            return license;
        }

        /// <summary>
        /// Specifies that the offline will be used with the specified <see cref="Assembly"/>.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="assembly">The assembly.</param>
        /// <returns>The license.</returns>
        public static T ForAssembly<T>(this T license, Assembly assembly)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (assembly == null)
                throw new ArgumentNullException(nameof(assembly));

            license.Assemblies.Add(assembly.FullName);

            // load assembly product information
            var assemblyInfo = assembly.GetCustomAttributes<AssemblyProductAttribute>().ToArray();
            if (assemblyInfo != null && assemblyInfo.Length > 0)
            {
                var product = new Product();

                product.Name = assemblyInfo[0].Product;

                var assemblyFileInfo = assembly.GetCustomAttributes<AssemblyFileVersionAttribute>().ToArray();
                if (assemblyFileInfo != null && assemblyFileInfo.Length > 0)
                {
                    product.Version = assemblyFileInfo[0].Version;
                }

                var assemblyDescriptionInfo = assembly.GetCustomAttributes<AssemblyDescriptionAttribute>().ToArray();
                if (assemblyDescriptionInfo != null && assemblyDescriptionInfo.Length > 0)
                {
                    product.Description = assemblyDescriptionInfo[0].Description;
                }

                license.Product = product;
            }

            return license;
        }

        /// <summary>
        /// Specifies that the offline will be used with the specified assembly.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="fullName">The full name of the assembly.</param>
        /// <returns>The license.</returns>
        public static T ForAssembly<T>(this T license, string fullName)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            var asmName = ConnectionString.ParseSettings(fullName);

            license.Assemblies.Add(asmName.ConnectionText);

            return license;
        }

        /// <summary>
        /// Specifies a unique ID of the license.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="id">The ID.</param>
        /// <returns>The license.</returns>
        public static T WithId<T>(this T license, string id)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (id == null)
                throw new ArgumentNullException(nameof(id));

            license.Id = id;

            return license;
        }

        /// <summary>
        /// Specifies a unique ID of the license.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="prefix">The prefix.</param>
        /// <returns>The license.</returns>
        public static T WithUniqueId<T>(this T license, string prefix = "")
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (prefix == null)
                throw new ArgumentNullException(nameof(prefix));

            license.Id = IdGenerator.Create(prefix, prefix.Length + 5);

            return license;
        }


        /// <summary>
        /// Specifies the license type.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="type">The type that describes the kind of this license.</param>
        /// <returns>The license.</returns>
        public static T WithType<T>(this T license, string type)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (type == null)
                throw new ArgumentNullException(nameof(type));

            license.Type = type;

            return license;
        }

        /// <summary>
        /// Specifies the issue date.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="issueDate">The issue date.</param>
        /// <returns>The license.</returns>
        public static T IssuedAt<T>(this T license, DateTime? issueDate)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            license.IssueDate = issueDate;

            return license;
        }

        /// <summary>
        /// Specifies the expire date.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="expireDate">The expire date.</param>
        /// <returns>The license.</returns>
        public static T ExpiresAt<T>(this T license, DateTime? expireDate)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            license.ExpireDate = expireDate;

            return license;
        }

        /// <summary>
        /// Specifies the expire date for support.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="expireDate">The expire date.</param>
        /// <returns>The license.</returns>
        public static T SupportExpiresAt<T>(this T license, DateTime? expireDate)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            license.SupportExpireDate = expireDate;

            return license;
        }

        /// <summary>
        /// Specifies the licensee to which the license was issued.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="name">The name.</param>
        /// <param name="contactInfo">The contact info (email).</param>
        /// <param name="company">The compnay.</param>
        /// <param name="url">The URL.</param>
        /// <param name="data">The arbitrary data.</param>
        /// <returns>The license.</returns>
        public static T LicensedTo<T>(this T license,
            string name, string contactInfo = null, string company = null, string url = null,
            byte[] data = null)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            var licensee = license.Licensee;
            if (licensee == null)
            {
                licensee = new Licensee();
                license.Licensee = licensee;
            }

            licensee.Name = name;
            licensee.Url = url;
            licensee.ContactInfo = contactInfo;
            licensee.Company = company;
            licensee.Data = data;

            return license;
        }

        #endregion

        #region Product

        /// <summary>
        /// Specifies the product for which to use the offline.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="name">The unique name of the product.</param>
        /// <param name="version">The version of the product.</param>
        /// <param name="description">The description of the product.</param>
        /// <param name="url">The URL to the <paramref name="name"/>.</param>
        /// <param name="copyright">The copyright for the product.</param>
        /// <returns>The license.</returns>
        public static T ForProduct<T>(this T license,
            string name, string version = null, string description = null, string url = null,
            string copyright = null)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            var product = license.Product;
            if (product == null)
            {
                product = new Product();
                license.Product = product;
            }

            product.Name = name;
            product.Version = version;
            product.Description = description;
            product.Url = url;
            product.Copyright = copyright;

            return license;
        }

        #endregion

        #region Component

        /// <summary>
        /// Specifies that the license can be used with any product component.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <returns>The license.</returns>
        public static T ForAnyComponent<T>(this T license)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            license.Components.Clear();
            license.Components.Add("*");

            return license;
        }

        /// <summary>
        /// Specifies a unique component to which the license is restricted.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="components">The name of the component.</param>
        /// <returns>The license.</returns>
        public static T WithComponents<T>(this T license, params string[] components)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (components == null)
                throw new ArgumentNullException(nameof(components));

            license.Components.Remove("*");

            var items = components;
            var index = 0;
            string value;

            while (index < items.Length)
            {
                if (license.Components.Contains(value = items[index]) == false)
                {
                    license.Components.Add(value);
                }
                index++;
            }

            return license;
        }

        #endregion

        #region Field

        /// <summary>
        /// Specifies a named field for the license.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="name">The name of the field.</param>
        /// <param name="value">The value of the field.</param>
        /// <returns>The license.</returns>
        public static T WithField<T>(this T license, string name, string value)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            var field = license.Fields.FirstOrDefault(p => p.Name == name);
            if (field == null)
            {
                license.Fields.Add(new Field(name, value));
            }
            else
            {
                throw new InvalidOperationException($"The '{name}' field has already been registered.");
            }

            return license;
        }

        /// <summary>
        /// Specifies named fields for the license.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="fields">The collection with field names as keys and values as values.</param>
        /// <returns>The license.</returns>
        public static T WithFields<T>(this T license, IDictionary<string, string> fields)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (fields == null)
                throw new ArgumentNullException(nameof(fields));

            foreach (var item in fields)
            {
                var field = license.Fields.FirstOrDefault(p => p.Name == item.Key);
                if (field == null)
                {
                    license.Fields.Add(new Field(item.Key, item.Value));
                }
                else
                {
                    throw new InvalidOperationException($"The '{item.Key}' field has already been registered.");
                }
            }

            return license;
        }

        /// <summary>
        /// Specifies named fields for the license.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="fields">The array of fields.</param>
        /// <returns>The license.</returns>
        public static T WithFields<T>(this T license, params Field[] fields)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (fields == null)
                throw new ArgumentNullException(nameof(fields));

            foreach (var item in fields)
            {
                var field = license.Fields.FirstOrDefault(p => p.Name == item.Name);
                if (field == null)
                {
                    license.Fields.Add(item);
                }
                else
                {
                    throw new InvalidOperationException($"The '{item.Name}' field has already been registered.");
                }
            }

            return license;
        }

        #endregion

        #region Feature

        /// <summary>
        /// Specifies a feature for the license.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="name">The name of the feature.</param>
        /// <param name="description">The description of the feature.</param>
        /// <param name="data">The arbitrary data of the feature.</param>
        /// <param name="expires">The expiry date of the feature.</param>
        /// <param name="key">The arbitrary data will be encrypted if a key is given.</param>
        /// <returns>The license.</returns>
        public static T WithFeature<T>(this T license, string name, string description, byte[] data, DateTime? expires = null, byte[] key = null)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            var feature = license.Features.FirstOrDefault(p => p.Name == name);
            if (feature == null)
            {
                feature = new Feature(name);
                feature.Id = IdGenerator.Create(typeof(Feature).Name, 5);
                feature.Description = description;
                feature.Data = data;
                feature.ExpireDate = expires;
                feature.Key = key;

                license.Features.Add(feature);
            }
            else
            {
                throw new InvalidOperationException($"The '{name}' feature has already been registered.");
            }

            return license;
        }

        /// <summary>
        /// Specifies a feature for the license.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="feature">The feature.</param>
        /// <returns>The license.</returns>
        public static T WithFeature<T>(this T license, Feature feature)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (feature == null)
                throw new ArgumentNullException(nameof(feature));

            if (license.Features.FirstOrDefault(p => p.Name == feature.Name) == null)
            {
                license.Features.Add(feature);
            }
            else
            {
                throw new InvalidOperationException($"The '{feature.Name}' feature has already been registered.");
            }

            return license;
        }

        /// <summary>
        /// Specifies features for the license.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="features">The collection of features.</param>
        /// <returns>The license.</returns>
        public static T WithFeatures<T>(this T license, params Feature[] features)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (features == null)
                throw new ArgumentNullException(nameof(features));

            var items = features;
            var index = 0;
            Feature feature;

            while (index < items.Length)
            {
                feature = items[index];
                if (license.Features.FirstOrDefault(p => p.Name == feature.Name) == null)
                {
                    license.Features.Add(feature);
                }
                else
                {
                    throw new InvalidOperationException($"The '{feature.Name}' feature has already been registered.");
                }
                index++;
            }

            return license;
        }

        #endregion

        #region Restriction

        /// <summary>
        /// Adds restriction for the license.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="restrictions">The collection of restrictions.</param>
        /// <returns>The license.</returns>
        public static T WithRestrictions<T>(this T license, params Restriction[] restrictions)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (restrictions == null)
                throw new ArgumentNullException(nameof(restrictions));

            var items = restrictions;
            var index = 0;
            Restriction restriction;

            while (index < items.Length)
            {
                restriction = items[index];
                if (license.Restrictions.FirstOrDefault(p => p.Name == restriction.Name) == null)
                {
                    license.Restrictions.Add(restriction);
                }
                else
                {
                    throw new ArgumentException($"The '{restriction.Name}' restriction has already been registered.");
                }
                index++;
            }

            return license;
        }

        /// <summary>
        /// Specifies restrictions for beta testers.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="recentChanges">The information about recent changes.</param>
        /// <param name="buildType">The type of build.</param>
        /// <param name="expires">The date when the license expires.</param>
        /// <returns>The license.</returns>
        public static T ForBetaTesters<T>(this T license, string recentChanges, string buildType = "", DateTime? expires = null)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (recentChanges == null)
                throw new ArgumentNullException(nameof(recentChanges));

            var restriction = license.GetOrCreateRestriction<BetaRestriction>();

            restriction.RecentChanges = recentChanges;
            restriction.BuildType = buildType;
            restriction.ExpireDate = expires;

            return license;
        }

        /// <summary>
        /// Specifies the number of days for which the license can be used in trial mode.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="trialDays">The number of trial days.</param>
        /// <returns>The license.</returns>
        public static T WithTrialDays<T>(this T license, int? trialDays)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (trialDays < 0)
                throw new ArgumentOutOfRangeException(nameof(trialDays));

            if (trialDays.HasValue)
            {
                license.GetOrCreateRestriction<TrialRestriction>().ExpireDays = trialDays;
            }

            return license;
        }

        /// <summary>
        /// Specifies the number of days to run in trial mode.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="runTime">The number of days to run the application.</param>
        /// <returns>The license.</returns>
        public static T WithTrialRunTime<T>(this T license, TimeSpan? runTime)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (runTime.HasValue)
            {
                license.GetOrCreateRestriction<TrialRestriction>().RunTime = runTime;
            }

            return license;
        }

        /// <summary>
        /// Specifies the maximum number of instancecs that can be running at the same time.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="instanceCount">The number of allowed running instances.</param>
        /// <returns>The license.</returns>
        public static T WithMaximumRunningInstances<T>(this T license, int? instanceCount)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (instanceCount < 1)
                throw new ArgumentOutOfRangeException(nameof(instanceCount));

            if (instanceCount.HasValue)
            {
                license.GetOrCreateRestriction<TrialRestriction>().RunInstances = instanceCount;
            }

            return license;
        }

        /// <summary>
        /// Specifies the number of allowed runs in trial mode.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="runCount">The number of runs.</param>
        /// <returns>The license.</returns>
        public static T WithMaximumRunCount<T>(this T license, int? runCount)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (runCount < 1)
                throw new ArgumentOutOfRangeException(nameof(runCount));

            if (runCount.HasValue)
            {
                license.GetOrCreateRestriction<TrialRestriction>().RunCount = runCount;
            }

            return license;
        }

        /// <summary>
        /// Specifies a <paramref name="hardwareKey"/> for which the restriction will be active.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="hardwareKey">The hardware key.</param>
        /// <returns>The license.</returns>
        public static T WithHardwareKey<T>(this T license, string hardwareKey)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (hardwareKey == null)
                throw new ArgumentNullException(nameof(hardwareKey));

            license.GetOrCreateRestriction<HardwareRestriction>().HardwareKey = hardwareKey;

            return license;
        }

        /// <summary>
        /// Specifies how the product may be used.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="usage">The type of usage.</param>
        /// <returns>The license.</returns>
        public static T UseOnlyAt<T>(this T license, string usage)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (usage == null)
                throw new ArgumentNullException(nameof(usage));

            license.GetOrCreateRestriction<UsageRestriction>().Usage = usage;

            return license;
        }

        /// <summary>
        /// Prevents the application from being run in virtual machines.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <returns>The license.</returns>
        public static T NotForVirtualEnvironment<T>(this T license)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            license.GetOrCreateRestriction<UsageRestriction>().CanRunInVirtualEnvironment = false;

            return license;
        }

        /// <summary>
        /// Restricts the usage of the application to the specified list of process.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="process">The name and extension (exe) of the process.</param>
        /// <returns>The license.</returns>
        public static T RestrictedToProcess<T>(this T license, params string[] process)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (process == null)
                throw new ArgumentNullException(nameof(process));

            var restriction = license.GetOrCreateRestriction<UsageRestriction>();
            if (process.Length > 0)
            {
                restriction.ProcessList = string.Join(",", process);
            }

            return license;
        }

        #endregion

        #region Copy

        /// <summary>
        /// Copies information from the <paramref name="other"/> license into the current <paramref name="license"/>.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="other">The other license.</param>
        /// <returns>The license that contains information that has been copyied from the <paramref name="other"/> license.</returns>
        public static T CopyFrom<T>(this T license, T other)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (other == null)
                throw new ArgumentNullException(nameof(other));

            license.Id = other.Id;
            license.IssueDate = other.IssueDate;
            license.ExpireDate = other.ExpireDate;
            license.Type = other.Type;
            if (other.Licensee == null)
            {
                license.Licensee = null;
            }
            else
            {
                license.Licensee = new Licensee(other.Licensee);
            }

            license.Assemblies.Clear();
            foreach (var item in other.Assemblies)
            {
                license.Assemblies.Add(item);
            }

            if (other.Product == null)
            {
                license.Product = null;
            }
            else
            {
                license.Product = new Product(other.Product);
            }

            license.Fields.Clear();
            foreach (var item in other.Fields)
            {
                license.Fields.Add(new Field(item));
            }

            license.Features.Clear();
            foreach (var item in other.Features)
            {
                license.Features.Add(new Feature(item));
            }

            license.Restrictions.Clear();
            foreach (var item in other.Restrictions)
            {
                license.Restrictions.Add(item.CopyRestriction<Restriction>());
            }

            return license;
        }
        #endregion

        /// <summary>
        /// Converts license to domain restricted license.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="license">The license.</param>
        /// <param name="domain">Restricted domain regex.</param>
        /// <param name="role">Name of the restricted server role.</param>
        /// <returns></returns>
        public static T ToRestrictedDomain<T>(this T license, string domain, string role = null)
            where T : ILicense
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            var restriction = license.GetOrCreateRestriction<DomainRestriction>();
            restriction.Domain = domain;
            restriction.Role = role;

            return license;
        }

        #region ILicenseBuilder

        /// <summary>
        /// Returns a readable string representing the license.
        /// </summary>
        /// <typeparam name="T">The type of the builder.</typeparam>
        /// <param name="builder">The builder.</param>
        /// <param name="format">The format.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">The builder does not support readable string.</exception>
        public static string ToReadableString(this ILicenseBuilder builder, string format = "")
        {
            if (builder == null)
                throw new ArgumentNullException(nameof(builder));

            if (builder is IReadableLicenseString license)
            {
                return license.ToReadableString(format);
            }

            throw new ArgumentException("The builder does not support readable string.", nameof(builder));
        }

        /// <summary>
        /// Signs the license using the specified signature provider.
        /// </summary>
        /// <typeparam name="T">The type of the license builder.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="signature">The signature provider.</param>
        /// <returns>The license.</returns>
        public static ILicenseBuilder SignWith(this ILicense license, ISignatureProvider signature)
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            var builder = license.Build();
            {
                builder.SignatureProvider = signature;
                builder.Sign();
            }

            return builder;
        }

        /// <summary>
        /// Signs the license using the specified <paramref name="publicKey"/> and <paramref name="privateKey"/>.
        /// </summary>
        /// <typeparam name="T">The type of the license builder.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="publicKey">The public key.</param>
        /// <param name="privateKey">The private key.</param>
        /// <returns>The license builder.</returns>
        public static ILicenseBuilder SignWithKeys(this ILicense license, string publicKey, string privateKey)
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (publicKey == null)
                throw new ArgumentNullException(nameof(publicKey));

            if (publicKey.Length == 0)
                throw new ArgumentException(nameof(publicKey));

            if (privateKey == null)
                throw new ArgumentNullException(nameof(privateKey));

            if (privateKey.Length == 0)
                throw new ArgumentException(nameof(privateKey));

            var signature = ECDsaSignature.FromKeys(publicKey, privateKey);

            return license.SignWith(signature);
        }

        /// <summary>
        /// Validates the license using the specified signature provider.
        /// </summary>
        /// <typeparam name="T">The type of the license builder.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="signature">The signature provider.</param>
        /// <returns>The license.</returns>
        public static ILicenseBuilder ValidateWith(this ILicense license, ISignatureProvider signature)
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            var builder = license.Build();
            {
                builder.SignatureProvider = signature;
                if (builder.Validate() == false)
                {
                    throw new ArgumentException("Specified signature is not valid for this license.");
                }
            }

            return builder;
        }

        /// <summary>
        /// Validates the license using <paramref name="publicKey"/>.
        /// </summary>
        /// <typeparam name="T">The type of the license builder.</typeparam>
        /// <param name="license">The license.</param>
        /// <param name="publicKey">The public key.</param>
        /// <returns>The license builder.</returns>
        public static ILicenseBuilder ValidateWithPublicKey(this ILicense license, string publicKey)
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            if (publicKey == null)
                throw new ArgumentNullException(nameof(publicKey));

            if (publicKey.Length == 0)
                throw new ArgumentException(nameof(publicKey));

            var signature = ECDsaSignature.FromKeys(publicKey, null);

            return license.ValidateWith(signature);
        }

        /// <summary>
        /// Builds the specified license.
        /// </summary>
        /// <typeparam name="T">The type of the license.</typeparam>
        /// <param name="license">The license.</param>
        /// <returns>The license.</returns>
        public static ILicenseBuilder Build(this ILicense license)
        {
            if (license == null)
                throw new ArgumentNullException(nameof(license));

            var builderInterfcaeType = typeof(ILicenseBuilderProvider<>).MakeGenericType(license.GetType());

            var builderProvider = LicenseServices.Current.GetService(builderInterfcaeType) as ILicenseBuilderProvider;
            if (builderProvider == null)
            {
                throw new InvalidOperationException($"Interface '{builderInterfcaeType}' is not registered.");
            }

            var providerType = builderProvider.GetType().GetInterfaceMap(typeof(ILicenseBuilderProvider)).InterfaceType;
            if (providerType == null)
            {
                throw new InvalidOperationException($"Expected that '{builderProvider.GetType()}' will implement '{typeof(ILicenseBuilderProvider)}'");
            }

            var method = providerType.GetMethods().FirstOrDefault();
            if (method == null)
            {
                throw new InvalidOperationException($"The type '{providerType}' does not any method handling license builder.");
            }

            var builder = method.Invoke(builderProvider, null) as ILicenseBuilder;
            if (builder != null)
            {
                builder.AddOrUpdate(license);
            }

            return builder;
        }

        /// <summary>
        /// Adds the specified <paramref name="license"/> to the license <paramref name="builder"/>.
        /// </summary>
        /// <typeparam name="T">The type of the license builder.</typeparam>
        /// <param name="builder">he license builder.</param>
        /// <param name="license">The license.</param>
        /// <returns>The original builder instance.</returns>
        public static T AddLicense<T>(this T builder, ILicense license)
            where T : ILicenseBuilder
        {
            if (builder == null)
                throw new ArgumentNullException(nameof(builder));

            if (license == null)
                throw new ArgumentNullException(nameof(license));

            builder.AddOrUpdate(license);

            return builder;
        }

        /// <summary>
        /// Removes the specified <paramref name="license"/> from the license <paramref name="builder"/>.
        /// </summary>
        /// <typeparam name="T">The type of the license builder.</typeparam>
        /// <param name="builder">he license builder.</param>
        /// <param name="license">The license.</param>
        /// <returns></returns>
        public static T RemoveLicense<T>(this T builder, ILicense license)
            where T : ILicenseBuilder
        {
            if (builder == null)
                throw new ArgumentNullException(nameof(builder));

            if (license == null)
                throw new ArgumentNullException(nameof(license));

            builder.Remove(license);

            return builder;
        }

        /// <summary>
        /// Perform digital signing with specified signature provider.
        /// </summary>
        /// <typeparam name="T">The type of the license builder.</typeparam>
        /// <param name="builder">The builder.</param>
        /// <param name="provider">The signature provider.</param>
        /// <returns></returns>
        public static ILicenseBuilder SignWith(this ILicenseBuilder builder, ISignatureProvider provider)
        {
            if (builder == null)
                throw new ArgumentNullException(nameof(builder));

            if (provider == null)
                throw new ArgumentNullException(nameof(provider));

            builder.SignatureProvider = provider;
            builder.Sign();

            return builder;
        }

        /// <summary>
        /// Signs the license builder with the specified <paramref name="publicKey"/> and <paramref name="privateKey"/>.
        /// </summary>
        /// <typeparam name="T">The type of the license builder.</typeparam>
        /// <param name="builder">The builder.</param>
        /// <param name="publicKey">The public key.</param>
        /// <param name="privateKey">The private key.</param>
        /// <returns></returns>
        public static ILicenseBuilder SignWithKeys(this ILicenseBuilder builder, string publicKey, string privateKey)
        {
            if (builder == null)
                throw new ArgumentNullException(nameof(builder));

            if (publicKey == null)
                throw new ArgumentNullException(nameof(publicKey));

            if (publicKey.Length == 0)
                throw new ArgumentException(nameof(publicKey));

            if (privateKey == null)
                throw new ArgumentNullException(nameof(privateKey));

            if (privateKey.Length == 0)
                throw new ArgumentException(nameof(privateKey));

            builder.SignatureProvider = ECDsaSignature.FromKeys(publicKey, privateKey);
            builder.Sign();

            return builder;
        }

        /// <summary>
        /// Validates the digital signature for builder.
        /// </summary>
        /// <typeparam name="T">The type of the license builder.</typeparam>
        /// <param name="builder">The builder.</param>
        /// <returns></returns>
        public static ILicenseBuilder ValidateSignature(this ILicenseBuilder builder)
        {
            if (builder == null)
                throw new ArgumentNullException(nameof(builder));

            if (builder.SignatureProvider == null)
                throw new ArgumentException("The signature provider has not been set.");

            if (builder.Validate() == false)
                throw new ArgumentException("Invalid signature.");

            return builder;
        }

        /// <summary>
        /// Loads the licenses from the file.
        /// </summary>
        /// <param name="builder">The license builder.</param>
        /// <param name="path"></param>
        /// <returns>The license builder.</returns>
        public static ILicenseBuilder Load(this ILicenseBuilder builder, string path)
        {
            if (builder == null)
                throw new ArgumentNullException("builder");

            if (path == null)
                throw new ArgumentNullException("path");

            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                builder.Load(stream);
            }
            return builder;
        }

        /// <summary>
        /// Saves the specified <paramref name="builder"/> to a file.
        /// </summary>
        /// <typeparam name="T">The type of license builder.</typeparam>
        /// <param name="builder">The license builder.</param>
        /// <param name="path">The path to the file.</param>
        /// <returns>The license builder.</returns>
        public static T Save<T>(this T builder, string path)
            where T : ILicenseBuilder
        {
            if (builder == null)
                throw new ArgumentNullException("builder");

            if (path == null)
                throw new ArgumentNullException("path");

            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                builder.Save(stream);
            }
            return builder;
        }
        #endregion

        /// <summary>
        /// Gets restriction from the license.
        /// </summary>
        /// <typeparam name="T">The type of the restriction.</typeparam>
        /// <param name="license">The license.</param>
        /// <returns>The restriction.</returns>
        private static T GetOrCreateRestriction<T>(this ILicense license)
            where T : Restriction, new()
        {
            var restriction = license.Restrictions.OfType<T>().FirstOrDefault();
            if (restriction == null)
            {
                restriction = new T();
                restriction.Id = IdGenerator.Create(typeof(T).Name, 5);
                license.Restrictions.Add(restriction);
            }

            return restriction;
        }
    }
}
