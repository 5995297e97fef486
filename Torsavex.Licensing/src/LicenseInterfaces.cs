/*
 * Declares internal contracts for hashing stages, stream wrapping, signature key details, license
 * stores and caches, text transform and normalize steps with the providers that create them,
 * merging, and stream serialization. They carry no logic, and implementations supply all
 * behaviour.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Torsavex.Licensing;

/// <summary>
/// IsEnabled has a setter, so callers can switch a stage off; each Apply method takes an index and
/// a callback.
/// </summary>
internal interface IHashingStage {
  bool IsEnabled { get; set; }
  void ApplyToBuilder(StringBuilder builder, int index, TransformCallback callback);
  void ApplyToHash(HashAlgorithm hash, int index, TransformCallback callback);
}

internal interface IStreamWrapper {
  Stream WrapStream(StreamContext context, KeyInfoNode keyInfo, Stream stream);
}

internal interface ISignatureKeyInfo2 {
  ECDsaKeySize KeySize { get; }
  byte[] KeyData { get; }
  IKeyMaterial Info { get; }
  EcDomainParameters Options { get; }
  string Label { get; }
}

/// <summary>
/// NameValuePair is a struct, so assigning or passing it copies both fields instead of sharing one
/// instance.
/// </summary>
internal struct NameValuePair {
  public string Name;
  public string Value;
}

internal interface ILicenseStore {
  IEnumerable<ILicense> Licenses { get; }
  void SetLicenseKey(string key);
}

internal interface IRefreshable {
  void Refresh();
}

/// <summary>
/// Because it extends IObjectListener, a cache can be attached to an IObservableObject and receive
/// its Update calls.
/// </summary>
internal interface ILicenseCache : IObjectListener {
  IEnumerable<LicenseSession> Records { get; }
  string Find(string key);
  void Store(string key, ILicense license);
  void LogError(string key, Exception exception);
}

internal interface ITextTransformer {
  string Transform(string text);
}

internal interface ITextNormalizer {
  string Normalize(string text);
}

internal interface ITransformerProvider {
  ITextTransformer CreateTransformer();
}

internal interface INormalizerProvider {
  ITextNormalizer CreateNormalizer();
}

/// <summary>
/// Adds a CreateRestriction overload that also takes innerXml, next to the single-argument one from
/// IRestrictionFactory.
/// </summary>
internal interface ICombinedLicenseFactory : ILicenseFactory, ISignatureProviderFactory, IRestrictionFactory {
  Restriction CreateRestriction(string type, string innerXml);
}

internal interface ILicenseMerger {
  MergeState Merge(MergeState state, BigNumber value, MergeOptions options);
}

internal interface IMergerFactory {
  MergeWorker CreateMerger();
}

internal interface IStreamSerializer {
  int WriteBytes(byte[] buffer, int offset, int count, Stream stream);
  int ReadBytes(byte[] buffer, int offset, int count, Stream stream);
  int WriteString(string value, Stream stream);
}
