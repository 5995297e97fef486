/*
 * Wraps a RandomSource to hand out random strings, byte arrays and numbers. The parameterless
 * constructor uses the source's default setup. The seeded constructor builds the source over a
 * SeedProvider2 and DigestAccumulator chain, then seeds it. Seed reseeds the same source in place.
 */
using System;
using System.Text;

namespace Torsavex.Licensing
{
    public sealed class Rnd
    {
        private RandomSource _random;

        public Rnd()
        {
            this._random = new RandomSource();
        }

        public Rnd(int seed)
        {
            // The seed becomes the four bytes from BitConverter, so their order follows the
            // platform's endianness.
            byte[] buffer = BitConverter.GetBytes(seed);
            IDataWriter generator = new SeedProvider2(new DigestAccumulator());
            this._random = new RandomSource(generator);
            this._random.Seed(buffer);
        }

        public void Seed(int seed)
        {
            byte[] buffer = BitConverter.GetBytes(seed);
            this._random.Seed(buffer);
        }

        public String String(int length)
        {
            if (!(length > 0))
                throw new ArgumentOutOfRangeException("length");

            string ALPHABET = Alphabet;
            byte[] buffer = new byte[length];
            StringBuilder builder = new StringBuilder();

            int size = ALPHABET.Length;
            int target;

            // All bytes are drawn in one call before mapping, instead of one draw per character.
            this._random.NextBytes(buffer);

            for (int index = 0; index < length; ++index)
            {
                target = buffer[index];
                // Each byte picks a character by modulo the alphabet length, which is 63. For
                // example, byte 70 gives 70 % 63 = 7, which is 'F'.
                builder.Append(ALPHABET[target % size]);
            }

            return builder.ToString();
        }

        public Byte[] Array(int size)
        {
            if (!(size > 0))
                throw new ArgumentOutOfRangeException("size");

            byte[] buffer = new byte[size];

            this._random.NextBytes(buffer);

            return buffer;
        }

        public void Fill(Byte[] array, int start, int count)
        {
            if (array == null)
                throw new ArgumentNullException("array");
            else if (!(start >= 0))
                throw new ArgumentOutOfRangeException("start");
            else if (!(count >= 0))
                throw new ArgumentOutOfRangeException("count");
            else if (array.Length - start < count)
                throw new ArgumentOutOfRangeException("count");

            this._random.NextBytes(array, start, count);
        }

        public Double Double()
        {
            return this._random.NextDouble();
        }

        public Double Int()
        {
            return this._random.NextInt32();
        }

        public Int64 Long()
        {
            return this._random.NextInt64();
        }

        public Double Int(int min, int max)
        {
            return this._random.Next(min, max);
        }

        /// <summary>
        /// This is a public mutable field. String copies it once per call, so a change made during
        /// a call won't affect that call.
        /// </summary>
        public static String Alphabet = "ABCD01EFGH23IJKL45MNOP67QRTUVWXYZS890abcdefghijklmnopqrstuvwxyz";
    }
}
