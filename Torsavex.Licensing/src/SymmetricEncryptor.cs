/*
 * Encrypts and decrypts bytes and UTF-8 strings with a SymmetricTransform built from a
 * CipherConfig and a SaltGenerator. String results are carried as Base64 or through a
 * caller-supplied IEncoding. Every public method goes through Transform, which builds a fresh
 * transform for each call.
 */
#nullable disable
using System;

internal sealed class SymmetricEncryptor
{
    private readonly System.Text.Encoding encoding;

    private readonly IBufferedTransform config;

    /// <summary>
    /// Replaced on every Transform call, so no cipher state carries over between calls.
    /// </summary>
    private SymmetricTransform transform;

    private ISessionChannel channel;

    public SymmetricEncryptor()
    {
        config = new CipherConfig();
        encoding = System.Text.Encoding.UTF8;
        channel = new SaltGenerator();
    }

    public string EncryptString(string text, byte[] key)
    {
        // Base64 output is the form DecryptString expects back.
        return System.Convert.ToBase64String(Transform(true, encoding.GetBytes(text), key));
    }

    public string EncryptStringWithEncoder(string text, byte[] key, Torsavex.Licensing.IEncoding encoder)
    {
        var data = Transform(true, encoding.GetBytes(text), key);
        return encoder.Encode(data);
    }

    public byte[] EncryptBytes(byte[] data, byte[] key)
    {
        return Transform(true, data, key);
    }

    public string DecryptString(string text, byte[] key)
    {
        // Bad Base64 raises FormatException here, outside the CipherException handling in
        // Transform.
        var data = Transform(false, System.Convert.FromBase64String(text), key);
        return encoding.GetString(data, 0, data.Length);
    }

    public string DecryptStringWithEncoder(string text, byte[] key, Torsavex.Licensing.IEncoding encoder)
    {
        var data = Transform(false, encoder.Decode(text), key);
        return encoding.GetString(data, 0, data.Length);
    }

    public byte[] DecryptBytes(byte[] data, byte[] key)
    {
        return Transform(false, data, key);
    }

    /// <exception cref="System.InvalidOperationException"></exception>
    private byte[] Transform(bool forEncryption, byte[] data, byte[] key)
    {
        try
        {
            // channel is assigned in the constructor and never reassigned, so the first form is
            // the one used.
            transform = channel != null ?
                new SymmetricTransform(config, channel) :
                new SymmetricTransform(config);
            transform.Init(forEncryption, new KeyBuffer(key));
            var result = transform.DoFinal(data);

            return result;
        }
        catch (CipherException exception)
        {
            // Only the message is carried over to the InvalidOperationException.
            throw new InvalidOperationException(exception.Message);
        }
    }
}
