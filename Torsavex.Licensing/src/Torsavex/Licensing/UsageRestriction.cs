/*
 * A restriction that limits where a licensed component may run, by usage mode, by process name and
 * by whether a virtual environment is allowed. Both lists are separated by commas or semicolons.
 * Each entry is trimmed and compared, ignoring case, with values taken from the
 * IEnvironmentInformation service. Validate requires that service, returns Invalid at the first
 * failed check, and otherwise defers to base validation. Reading any property reports the read
 * through Notify.
 */
using System;

namespace Torsavex.Licensing
{
    public class UsageRestriction : Restriction
    {
        /// <summary>
        /// A null or empty value turns off the usage-mode check.
        /// </summary>
        private string usage;
        /// <summary>
        /// A null or empty value turns off the process-name check.
        /// </summary>
        private string processList;
        /// <summary>
        /// Null means the virtual environment is not checked at all.
        /// </summary>
        private bool? canRunInVirtualEnvironment;

        public override string Name => "UsageRestriction";

        public string Usage
        {
            get
            {
                this.Notify(this.Name, "Usage");
                return this.usage;
            }

            set { this.usage = value; }
        }

        public string ProcessList
        {
            get
            {
                this.Notify(this.Name, "ProcessList");
                return this.processList;
            }
            set { this.processList = value; }
        }

        public bool? CanRunInVirtualEnvironment
        {
            get
            {
                this.Notify(this.Name, "CanRunInVirtualEnvironment");
                return this.canRunInVirtualEnvironment;
            }

            set { this.canRunInVirtualEnvironment = value; }
        }

        public override ValidationResult Validate(ILicenseContext context, Type type, object instance)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            var environment = (IEnvironmentInformation) context.GetService(typeof (IEnvironmentInformation));
            var environmentInformation = environment;

            if (environmentInformation == null)
            {
                // Unlike TrialRestriction, a missing environment service is treated as an error
                // here.
                throw new InvalidOperationException("Missing Environment Information service");
            }
            
            var licenseUsageModeString = this.usage;

            if (!String.IsNullOrEmpty(licenseUsageModeString))
            {
                // For example, "alpha; Beta" splits into "alpha" and " Beta". After trimming, "
                // Beta" matches a mode of "beta".
                var licenseModes = licenseUsageModeString.Split(
                    new[] {',', ';'});

                int lm;
                string licenseUsageMode = environmentInformation.GetLicenseUsageMode(context);
                // The index reaches licenseModes.Length only when no entry matched, and that is
                // the condition tested after the loop.
                for (lm = 0; lm < licenseModes.Length; lm++)
                {
                    if (string.Equals(licenseModes[lm].Trim(), licenseUsageMode, StringComparison.OrdinalIgnoreCase))
                    {
                        break;
                    }
                }
                if (lm == licenseModes.Length)
                {
                    return ValidationResult.Invalid;
                }
            }

            var applicationNameString = this.processList;

            if (!String.IsNullOrEmpty(applicationNameString))
            {
                var applicationNames = applicationNameString.Split(
                    new[] { ',', ';' });

                int ap;
                // The process list is matched against the application name reported by the
                // environment service, with the same trimming and case-insensitive rule.
                string applicationName = environmentInformation.ApplicationName;
                for (ap = 0; ap < applicationNames.Length; ap++)
                {
                    if (string.Equals(applicationNames[ap].Trim(), applicationName, StringComparison.OrdinalIgnoreCase))
                    {
                        break;
                    }
                }
                if (ap == applicationNames.Length)
                {
                    return ValidationResult.Invalid;
                }
            }

            if (this.canRunInVirtualEnvironment != null)
            {
                // Only a false setting combined with a virtual environment fails. A true setting
                // allows both kinds of environment.
                if (environmentInformation != null &&
                    (!this.canRunInVirtualEnvironment.Value && environmentInformation.IsVirtualEnvironment))
                {
                    return ValidationResult.Invalid;
                }
            }
            // Base validation runs only after all usage checks have passed.
            return base.Validate(context, type, instance);
        }
    }
}
