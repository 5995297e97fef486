using System;

namespace Torsavex.Licensing {
	/// <summary>
	/// Interface representing a licensing provider. The job of the provider
	/// is to locate the serialized state of a license and pass that to the validator.
	/// </summary>
	public interface ILicenseProvider {

		/// <summary>
		/// Finds the serialized license for the type and instance within the given context and
		/// returns the license built from it.
		/// </summary>
		ILicense GetLicense(ILicenseContext context, Type type, object instance);
    
	}
}
