/*
 * Declares the internal contracts for the cipher, digest, MAC, key agreement, signature and
 * channel engines that the licensing code calls through. The interfaces hold no state and no logic
 * of their own; all behaviour sits in the classes that implement them. Several engines take a bool
 * direction flag and a CipherParameters in one Configure or Initialize call, kept apart from the
 * calls that process data. IExtendedCipherCore builds on ICipherCore, so code can hold a core by
 * either type.
 */
using System.IO;

internal interface ICipherCore {
  void Attach(Stream stream);
  void Reset();
  void Finish();
  byte ReadByte(int index);
  uint MixWords(int round, uint left, uint right);
  uint GetState();
}

/// <summary>
/// Any IExtendedCipherCore must also implement every ICipherCore member, so code holding the
/// extended type can still call Attach, Reset and Finish.
/// </summary>
internal interface IExtendedCipherCore : ICipherCore {
  void MixBlock(uint a, uint b, uint c, uint d);
  uint ComputeChecksum(uint[] words);
  void SetCounter(uint counter);
}

internal interface IBlockCipher {
  string Name { get; }
  void Configure(bool forEncryption, CipherParameters parameters);
  int GetIndex();
  int GetLength();
  byte[] Process(byte[] input, int offset, int length);
}

internal interface IBufferedTransform {
  string CipherName { get; }
  void Initialize(bool forEncryption, CipherParameters parameters);
  int GetOutputSize();
  bool RequiresPadding { get; }
  int ProcessBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);
  void Reset();
}

internal interface IDigestEngine {
  string DigestName { get; }
  void Initialize(bool forSigning, CipherParameters parameters);
  void UpdateByte(byte input);
  void UpdateBytes(byte[] input, int offset, int length);
  byte[] Finish();
  bool VerifyHash(byte[] hash);
  void Clear();
}

/// <summary>
/// The DoFinal and GetMac overloads differ in where input comes from and where the result goes:
/// either returned as a new array, or written into output at outputOffset with an int returned.
/// </summary>
internal interface IMacEngine {
  string MacName { get; }
  void Initialize(bool forEncryption, CipherParameters parameters);
  int GetMacSize();
  int SetLength(int length);
  int GetPartialLength(int length);
  byte[] MacByte(byte input);
  int MacByteInto(byte input, byte[] output, int outputOffset);
  byte[] DoFinal(byte[] input);
  byte[] DoFinalRange(byte[] input, int offset, int length);
  int DoFinalInto(byte[] input, byte[] output, int outputOffset);
  int DoFinalWithOffsets(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);
  byte[] GetMac();
  byte[] GetMacWith(byte[] input);
  byte[] GetMacRange(byte[] input, int offset, int length);
  int GetMacInto(byte[] output, int outputOffset);
  int GetMacCopy(byte[] input, byte[] output, int outputOffset);
  int GetMacOffset(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);
  void Reset();
}

internal interface IKeyAgreement {
  void SetParameters(Base parameters);
  AgreementResult GetAgreement();
}

internal interface IStreamDigest {
  string StreamName { get; }
  int GetSize();
  int GetPosition();
  void WriteByte(byte input);
  void WriteRange(byte[] input, int offset, int length);
  int ReadInto(byte[] output, int outputOffset);
  void Flush();
}

/// <summary>
/// Verify takes the signature as two separate numbers, r and s, next to the message bytes.
/// </summary>
internal interface ISignatureVerifier {
  string VerifierName { get; }
  void Initialize(bool forSigning, CipherParameters parameters);
  BigNumber[] Split(byte[] message);
  bool Verify(byte[] message, BigNumber r, BigNumber s);
}

internal interface IDataWriter {
  void Write(byte[] data);
  void WriteLong(long value);
  void Append(byte[] data);
  void AppendRange(byte[] data, int offset, int length);
}

internal interface ISessionChannel {
  void Attach(RandomSource random);
  string ChannelName { get; }
  int Receive(byte[] buffer, int offset);
  int ReceiveAll(byte[] buffer);
}
