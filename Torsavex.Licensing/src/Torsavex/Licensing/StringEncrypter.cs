/*
 * Extension methods that encrypt and decrypt strings with a password. A string password is first
 * turned into UTF-8 bytes, and any password is reduced by ComputeDigest to a digest that serves as
 * the key. That key goes to one shared SymmetricEncryptor. The overloads that take an IEncoding
 * pass it to the encryptor's encoder variants. A null password throws ArgumentNullException before
 * any work is done.
 */
using System;
using System.Text;

namespace Torsavex.Licensing
{
    public static class StringEncrypter
    {
        public static string Encrypt(this string self, string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            // Because the text is converted to UTF-8 first, a string password gives the same key
            // as the byte[] overload called with its UTF-8 bytes.
            return encryptor.EncryptString(self, StringEncrypter.ComputeDigest(Encoding.UTF8.GetBytes(password)));
        }

        public static string Encrypt(this string self, string password, IEncoding encoding)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            // The key is derived as in the overload above, and the given encoding is passed
            // through unchanged.
            return encryptor.EncryptStringWithEncoder(self, StringEncrypter.ComputeDigest(Encoding.UTF8.GetBytes(password)), encoding);
        }

        public static string Decrypt(this string self, string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            return encryptor.DecryptString(self, StringEncrypter.ComputeDigest(Encoding.UTF8.GetBytes(password)));
        }

        public static string Decrypt(this string self, string password, IEncoding encoding)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            return encryptor.DecryptStringWithEncoder(self, StringEncrypter.ComputeDigest(Encoding.UTF8.GetBytes(password)), encoding);
        }

        /// <summary>
        /// Raw bytes skip the UTF-8 step and are digested directly.
        /// </summary>
        public static string Encrypt(this string self, byte[] password)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            return encryptor.EncryptString(self, StringEncrypter.ComputeDigest(password));
        }

        public static string Decrypt(this string self, byte[] password)
        {
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            return encryptor.DecryptString(self, StringEncrypter.ComputeDigest(password));
        }

        /// <summary>
        /// Feeds all of zc into a fresh DigestBuilder in a single final-block transform and returns
        /// the resulting Hash. zc must not be null, because its Length is read; the public callers
        /// check for null before calling.
        /// </summary>
        internal static byte[] ComputeDigest(byte[] zc)
        {
            DigestBuilder digestBuilder = new DigestBuilder(0);
            digestBuilder.TransformFinalBlock(zc, 0, zc.Length);
            return digestBuilder.Hash;
        }

        /// <summary>
        /// A single instance created with the class is used by every call.
        /// </summary>
        private static SymmetricEncryptor encryptor = new SymmetricEncryptor();
    }
}
