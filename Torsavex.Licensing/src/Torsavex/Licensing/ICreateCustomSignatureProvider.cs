/*
 * Exposes an event whose handlers receive CreateCustomSignatureProviderEventArgs.
 */
using System;

namespace Torsavex.Licensing {
  public interface ICreateCustomSignatureProvider {

    event EventHandler<CreateCustomSignatureProviderEventArgs> CreateCustomSignatureProvider;
  }
}
