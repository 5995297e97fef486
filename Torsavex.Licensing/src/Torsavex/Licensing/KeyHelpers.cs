using System;
using System.Text;

namespace Torsavex.Licensing
{
	/// <summary>
	/// A class to assist with the input and display of keys, predominantly, the product keys.
	/// 
	/// Keys are split into sections of the given token size, separated by hyphens.
	/// </summary>
	public static class KeyHelpers
	{
		/// <summary>
		/// Converts a key into a readable key
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="tokenSize">Split key by this length.</param>
		/// <returns></returns>
		public static string ToReadableKey(string key, int tokenSize)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			if (tokenSize < 0)
			{
				throw new ArgumentOutOfRangeException("tokenSize");
			}
			key = string.Join(string.Empty, key.Split(new char[] { '-' }));
			if (tokenSize == 0)
			{
				return key;
			}
			StringBuilder sb = new StringBuilder();

			int i = 0;
			int l = key.Length;
			while (i < l)
			{
				if (i != 0)
				{
					sb.Append('-');
				}
				if (i + tokenSize < l)
				{
					sb.Append(key.Substring(i, tokenSize));
				}
				else
				{
					sb.Append(key.Substring(i, (l - i)));
				}
				i += tokenSize;
			}
			return sb.ToString();
		}
	}
}
