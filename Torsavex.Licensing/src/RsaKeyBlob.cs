using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

internal sealed class RsaKeyBlob
{
    private byte[] metadata;
    private byte[] exponent;
    private byte[] modulus;
    private byte[] prime1;
    private byte[] prime2;
    private byte[] exponent1;
    private byte[] exponent2;
    private byte[] coefficient;
    private byte[] privateExponent;

    // Loads a private signing key
    public static RsaKeyBlob Load(string containerName, string pfxPath, string password)
    {
        try
        {
            if (string.IsNullOrEmpty(containerName))
            {
                // Use a certificate file or a key blob file
                return LoadFromPfx(pfxPath, password);
            }
            else
            {
                // Use the key held in the CSP
                return LoadFromContainer(containerName);
            }
        }
        catch (Exception e)
        {
            throw new InvalidOperationException("A private signing key already exits, consider deleting the existing key to be able to create a new one", e);
        }
    }

    // Import a private key from a file
    // password opens the certificate; without it the file is read as a key blob
    public static RsaKeyBlob LoadFromPfx(string path, string password)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }

        if (password != null)
        {
            X509Certificate2 cert = new X509Certificate2(File.ReadAllBytes(path), password, X509KeyStorageFlags.Exportable);
            dynamic key = cert.PrivateKey;
            RSAParameters parameters = key.ExportParameters(true);
            return new RsaKeyBlob(parameters);
        }

        return new RsaKeyBlob(path);
    }

    // Same as above except the key is a byte[]
    public static RsaKeyBlob LoadFromPfxBytes(byte[] data, string password)
    {
        if (data == null || data.Length == 0)
        {
            return null;
        }

        if (password != null)
        {
            X509Certificate2 cert = new X509Certificate2(data, password, X509KeyStorageFlags.Exportable);
            dynamic key = cert.PrivateKey;
            RSAParameters parameters = key.ExportParameters(true);
            return new RsaKeyBlob(parameters);
        }

        return new RsaKeyBlob(data);
    }

    // Load the key pair held in a machine key container
    public static RsaKeyBlob LoadFromContainer(string containerName)
    {
        if (containerName == null)
        {
            return null;
        }

        byte[] key = OpenProvider(containerName).ExportCspBlob(true);
        return new RsaKeyBlob(key);
    }

    private static RSACryptoServiceProvider OpenProvider(string containerName)
    {
        // Open the key pair in the machine key store
        CspParameters cspParams = new CspParameters(1)
        {
            Flags = CspProviderFlags.UseMachineKeyStore,
            KeyContainerName = containerName,
            // AT_SIGNATURE
            KeyNumber = 2
        };

        return new RSACryptoServiceProvider(cspParams);
    }

    public RsaKeyBlob()
    {
    }

    // private key from a byte[]
    public RsaKeyBlob(byte[] blob)
    {
        // Init parameters and arrays
        ReadKeyBlob(new BinaryReader(new MemoryStream(blob)));
    }

    // Load RSA parameters from a key blob file
    public RsaKeyBlob(string path)
    {
        using (FileStream fs = File.OpenRead(path))
        {
            ReadKeyBlob(new BinaryReader(fs));
        }
    }

    // Load RSA parameters from RSAParametes 
    public RsaKeyBlob(RSAParameters parameters)
    {
        // Init parameters and arrays
        StoreParameters(parameters);
    }

    // Decode RSAParameters 
    public void StoreParameters(RSAParameters parameters)
    {
        metadata = null;
        prime1 = parameters.P;
        exponent1 = parameters.DP;
        exponent2 = parameters.DQ;
        modulus = parameters.Modulus;
        coefficient = parameters.InverseQ;
        exponent = parameters.Exponent;
        privateExponent = parameters.D;
        prime2 = parameters.Q;
    }

    // Read a private key blob as exported from a CSP
    public void ReadKeyBlob(BinaryReader reader)
    {
        try
        {
            metadata = null;
            if (reader.ReadByte() != 0x07)
            {
                throw new InvalidOperationException(StringDecoder.DecodeString("", 61411));
            }
            if (reader.ReadByte() != 0x02)
            {
                throw new InvalidOperationException(StringDecoder.DecodeString("", 62580));
            }
            reader.ReadUInt16();
            if (reader.ReadUInt32() != 0x00002400)
            {
                throw new InvalidOperationException(StringDecoder.DecodeString("", 58623));
            }
            // "RSA2"
            if (reader.ReadUInt32() != 0x32415352)
            {
                throw new InvalidOperationException(StringDecoder.DecodeString("", 60152));
            }
            uint bitLength = reader.ReadUInt32();
            exponent = Utilities.ReadReversedBytes(reader, 4);
            int byteLength = (int)(bitLength / 8);
            int halfLength = (int)(bitLength / 16);
            modulus = Utilities.ReadReversedBytes(reader, byteLength);
            prime1 = Utilities.ReadReversedBytes(reader, halfLength);
            prime2 = Utilities.ReadReversedBytes(reader, halfLength);
            exponent1 = Utilities.ReadReversedBytes(reader, halfLength);
            exponent2 = Utilities.ReadReversedBytes(reader, halfLength);
            coefficient = Utilities.ReadReversedBytes(reader, halfLength);
            privateExponent = Utilities.ReadReversedBytes(reader, byteLength);
        }
        catch (IOException e)
        {
            throw new InvalidOperationException(StringDecoder.DecodeString("", 61569), e);
        }
    }

    // Create an RSA instance from the stored parameters
    public RSA ToRsa()
    {
        RSAParameters rsap = new RSAParameters();
        rsap.InverseQ = coefficient;
        rsap.Modulus = modulus;
        rsap.DP = exponent1;
        rsap.Exponent = exponent;
        rsap.P = prime1;
        rsap.D = privateExponent;
        rsap.DQ = exponent2;
        rsap.Q = prime2;
        RSA rsa = RSA.Create();

        try
        {
            rsa.ImportParameters(rsap);
            return rsa;
        }
        catch
        {
            rsa.Dispose();
            throw;
        }
    }
}
