/*
 * A restriction that limits trial use in four ways: days since the trial started, number of runs,
 * number of running instances, and time since LicenseClock.EnterTime. Each limit is applied only
 * when its property has been set. Validate checks the limits in that order and returns Expired or
 * Invalid at the first one exceeded. As it goes, it stores RunCountLeft and TimeLeft, so those two
 * values only mean something after Validate has run. Reading any property reports the read through
 * Notify with the restriction name and the property name.
 */
using System;

namespace Torsavex.Licensing
{
    public class TrialRestriction : Restriction
    {
        private string terms;
        private int? expireDays;
        private int? runInstances;
        private int? runCount;
        /// <summary>
        /// Has no setter and is written only by Validate.
        /// </summary>
        private int? runCountLeft;
        private TimeSpan? runTime;
        /// <summary>
        /// Validate sets this to the smaller of the time left before ExpireDays runs out and the
        /// time left of RunTime.
        /// </summary>
        private TimeSpan? timeLeft;

        public override string Name => "TrialRestriction";

        public int? ExpireDays
        {
            get
            {
                this.Notify(this.Name, "ExpireDays");
                return this.expireDays;
            } 
            set { this.expireDays = value; }
        }

        public int? RunInstances
        {
            get
            {
                this.Notify(this.Name, "RunInstances");
                return this.runInstances;
            }
            set { this.runInstances = value; }
        }

        public int? RunCount
        {
            get
            {
                this.Notify(this.Name, "RunCount");
                return this.runCount;
            } 
            set { this.runCount = value; }
        }

        public int? RunCountLeft
        {
            get
            {
                this.Notify(this.Name, "RunCountLeft");
                return this.runCountLeft;
            } 
        }

        public TimeSpan? RunTime
        {
            get
            {
                this.Notify(this.Name, "RunTime");
                return this.runTime;
            } 
            set { this.runTime = value; }
        }

        public string Terms
        {
            get
            {
                this.Notify(this.Name, "Terms");
                return this.terms;
            }
            set { this.terms = value; }
        }

        public TimeSpan? TimeLeft
        {
            get
            {
                this.Notify(this.Name, "TimeLeft");
                return this.timeLeft;
            }
        }

        public override ValidationResult Validate(ILicenseContext context, Type type, object instance)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            // The service may be absent. The code then uses an empty application name and skips
            // the rollback and instance checks instead of failing.
            IEnvironmentInformation environmentInformation =
                (IEnvironmentInformation) context.GetService(typeof (IEnvironmentInformation));

            if (this.runCount != null || this.expireDays != null)
            {
                var environment = environmentInformation != null ? environmentInformation.ApplicationName : string.Empty;
                int licenseUsedCount;
                DateTime trialStarted;
                // An IOException raised in this block stops the day and run checks without any
                // result, and validation carries on with the checks below.
                try
                {
                    // The key string joins application name, restriction name and Id, so a
                    // different Id or application gives a different key.
                    var licenseUsage = new SeedProvider(environment + this.Name + this.Id);
                    // Clock rollback counts as expiry only when the settings ask for the check and
                    // the environment service is present. It is tested before the trial start is
                    // read.
                    if (context.Settings != null && context.Settings.CheckSystemTimeRoollback &&
                        environmentInformation != null && environmentInformation.IsSystemClockRollback)
                    {
                        return ValidationResult.Expired;
                    }
                    trialStarted = licenseUsage.TrialStarted;

                    if (this.expireDays != null)
                    {
                        // For example, with ExpireDays 30 and a check made 12 days after the trial
                        // started, the result is not expired and timeLeft becomes 18 days.
                        var trialExpirationDate = trialStarted.AddDays(this.expireDays.Value);
                        var now = DateTime.UtcNow;

                        if (now > trialExpirationDate)
                        {
                            return ValidationResult.Expired;
                        }

                        this.timeLeft = (trialExpirationDate - now);

                    }

                    if (this.runCount != null)
                    {
                        licenseUsedCount = licenseUsage.LicenseUsedCount;
                        // Expiry needs the used count to be strictly greater than RunCount. With
                        // RunCount 5 and 5 uses, the check passes and RunCountLeft becomes 0.
                        if (licenseUsedCount > this.runCount.Value)
                            return ValidationResult.Expired;

                        this.runCountLeft = this.runCount.Value - licenseUsedCount;

                    }
                }
                catch (System.IO.IOException)
                {
                }
            }

            if (this.runInstances != null)
            {
                // Too many instances yields Invalid rather than Expired. It is checked only when
                // the environment service is available.
                if (environmentInformation != null &&
                    environmentInformation.InstanceCount > this.runInstances.Value)
                    return ValidationResult.Invalid;
            }

            if (this.runTime != null)
            {
                // Run time is measured from LicenseClock.EnterTime, not from the trial start.
                var elapsedTime = DateTime.UtcNow - LicenseClock.EnterTime;
                if (elapsedTime > this.runTime.Value)
                {
                    return ValidationResult.Invalid;
                }
                var timeLeft = this.runTime.Value - elapsedTime;

                // Keeps the tighter limit. For example, 18 days left by ExpireDays but 2 hours
                // left by RunTime makes TimeLeft 2 hours.
                if (this.timeLeft == null || timeLeft < this.timeLeft.GetValueOrDefault())
                {
                     this.timeLeft = timeLeft;
                }
            }
            // Base validation runs only after every trial check has passed.
            return base.Validate(context, type, instance);
        }
    }
}
