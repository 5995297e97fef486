using System;
using System.IO;

/// <summary>
///     Random source that hands out a preset sequence of bytes
/// </summary>
internal sealed class FixedBytesRandom : RandomSource
{
	private byte[] _data;
	private int _index;

	private FixedBytesRandom(byte[] value)
	{
		this._data = value;
	}

	public static FixedBytesRandom Combine(params byte[][] bn)
	{
		try
		{
			var bOut = new MemoryStream();

			for (var i = 0; i != bn.Length; i++)
			{
				var v = bn[i];
				bOut.Write(v, 0, v.Length);
			}

			return new FixedBytesRandom(bOut.ToArray());
		}
		catch (IOException)
		{
			throw new ArgumentException("Invalid licensing provided.");
		}
	}

	public override void NextBytes(byte[] buf)
	{
		Array.Copy(this._data, this._index, buf, 0, buf.Length);
		this._index += buf.Length;
	}

	public override void NextBytes(byte[] buf, int off, int len)
	{
		Array.Copy(this._data, this._index, buf, off, len);
		this._index += len;
	}
}
