/*
 * Exposes an event whose handlers receive CreateCustomRestrictionEventArgs.
 */
using System;

namespace Torsavex.Licensing {
  public interface ICreateCustomRestriction {

    event EventHandler<CreateCustomRestrictionEventArgs> CreateCustomRestriction;
  }
}
