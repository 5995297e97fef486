using System;
using System.Collections.Generic;

namespace Torsavex.Licensing
{
    /// <summary>
    /// The services the library looks up by type, such as <see cref="ISystemInformation"/>.
    /// </summary>
    public sealed class LicenseServices
    {
        private static readonly LicenseServices current = new LicenseServices();
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static LicenseServices Current
        {
            get { return current; }
        }

        /// <summary>
        /// Registers the service for the type, replacing any one registered before.
        /// </summary>
        public void AddService(Type serviceType, object service)
        {
            services[serviceType] = service;
        }

        /// <summary>
        /// Returns the service registered for the type, or null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return services.TryGetValue(serviceType, out var service) ? service : null;
        }
    }
}
