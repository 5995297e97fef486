/*
 * Exception for licensing failures that carries a LicenseStatus and, for per-type failures, the
 * type that failed. Status-based constructors take their message from StatusMessages for that
 * status. Type-based constructors set the status to ComponentNotLicensed and record the type and
 * instance.
 */
using System;

namespace Torsavex.Licensing
{
  public class TorsavexLicenseException : Exception
  {
    /// <summary>
    /// The parameterless and message-only constructors leave this at the default value of
    /// LicenseStatus.
    /// </summary>
    private readonly LicenseStatus status;
    private Type licensedType;
    private object instance;

    /// <summary>
    /// Get the <see cref="Status"/> associated with this exception.
    /// </summary>
    public LicenseStatus Status
    {
      get { return status; }
    }
    /// <summary>
    /// Gets the type of the object which was not licensed.
    /// </summary>
    public Type LicensedType
    {
      get { return licensedType; }
    }

    public TorsavexLicenseException()
    {
    }

    public TorsavexLicenseException(string message) : base(message)
    {
    }

    public TorsavexLicenseException(string message, Exception innerException) : base(message, innerException)
    {
    }

    public TorsavexLicenseException(LicenseStatus status) : base(StatusMessages.GetMessage(status))
    {
      this.status = status;
    }

    public TorsavexLicenseException(LicenseStatus status, Exception innerException) : base(StatusMessages.GetMessage(status), innerException)
    {
      this.status = status;
    }

    /// <summary>
    /// type must not be null, because its FullName is read to build the message.
    /// </summary>
    public TorsavexLicenseException(Type type) : this(type, null, StatusMessages.Format("{0} is not licensed", new object[] { type.FullName }))
    {
    }

    /// <summary>
    /// instance must not be null, because its runtime type name is read for the message, which
    /// names both the licensed type and the instance's type.
    /// </summary>
    public TorsavexLicenseException(Type type, object instance) : this(type, null, StatusMessages.Format("{0} is not licensed. Instance is of type {1}.", new object[] { type.FullName, instance.GetType().FullName }))
    {
    }

    /// <summary>
    /// Lets callers supply their own text, while the status is still forced to
    /// ComponentNotLicensed.
    /// </summary>
    public TorsavexLicenseException(Type type, object instance, string message) : base(message)
    {
      this.licensedType = type;
      this.status = LicenseStatus.ComponentNotLicensed;
      this.instance = instance;
    }

    public TorsavexLicenseException(Type type, object instance, string message, Exception innerException) : base(message, innerException)
    {
      this.licensedType = type;
      this.status = LicenseStatus.ComponentNotLicensed;
      this.instance = instance;
    }
  }
}
