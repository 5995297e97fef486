using System;
using System.Text;

namespace Torsavex.Licensing
{
	/// <summary>
	/// An IdGenerator is used to generate license ids.
	/// A generated id starts with the prefix and is followed by random characters
	/// in the chosen format, cut to the configured length.
	/// </summary>
	public sealed class IdGenerator
	{
		string prefix;
		int length;
		RandomSource generator;
		IdFormat format;

		public string Prefix
		{
			get { return this.prefix; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Prefix");
				}
				this.prefix = value;
			}
		}

		public int Length
		{
			get { return this.length; }
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("Length", "The Length must be greater than zero");
				}
				this.length = value;
			}
		}

		public IdFormat Format
		{
			get { return this.format; }
			set { this.format = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IdGenerator"/> class.
		/// </summary>
		/// <param name="prefix">The prefix.</param>
		/// <param name="length">The length.</param>
		public IdGenerator(string prefix, int length)
		{
			if (prefix == null)
			{
				throw new ArgumentNullException("prefix");
			}
			if (length <= 0)
			{
				throw new ArgumentOutOfRangeException("length");
			}
			this.Prefix = prefix;
			this.Format = IdFormat.Hex;
			this.Length = length;
			this.generator = new RandomSource();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IdGenerator"/> class.
		/// </summary>
		/// <param name="prefix">The prefix.</param>
		public IdGenerator(string prefix) : this(prefix, 8)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IdGenerator"/> class.
		/// </summary>
		public IdGenerator() : this("ID")
		{
		}

		/// <summary>
		/// Creates a new generated Id using the specified prefix and length.
		/// </summary>
		/// <param name="prefix">The prefix.</param>
		/// <param name="length">The length.</param>
		/// <returns></returns>
		public static string Create(string prefix, int length)
		{
			return new IdGenerator(prefix, length).CreateId();
		}

		/// <summary>
		/// Create a new generated Id using the prefix and length properties set on this instance.
		/// </summary>
		/// <returns></returns>
		public string CreateId()
		{
			StringBuilder hash = new StringBuilder();
			hash.Append(this.prefix);
			IdFormat format = this.format;

			byte[] bytes = new byte[(this.length * 5 / 8) + 1];
			this.generator.NextBytes(bytes);
			switch (format)
			{
				case IdFormat.Hex:
					hash.Append(ToHex(bytes));
					break;
				case IdFormat.Decimal:
					hash.Append(ToDec(bytes));
					break;
				case IdFormat.Base32:
					Base32Encoding hasher = new Base32Encoding();
					hash.Append(hasher.Encode(bytes));
					break;
				default:
					throw new System.NotSupportedException("The current IdFormat is not supported");
			}
			return hash.ToString(0, this.length);
		}
		private static string ToHex(byte[] data)
		{
			StringBuilder hex = new StringBuilder(data.Length * 2);
			for (int i = 0; i < data.Length; i++)
			{
				hex.AppendFormat("{0:X2}", data[i]);
			}
			return hex.ToString();
		}

		private static string ToDec(byte[] data)
		{
			StringBuilder dec = new StringBuilder(data.Length * 2);
			for (int i = 0; i < data.Length; i++)
			{
				dec.AppendFormat("{0:D2}", data[i]);
			}
			return dec.ToString();
		}
	}
}
