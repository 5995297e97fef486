internal sealed partial class PushbackByteStream : ReadableStreamBase
{
	/// <summary>
	/// A pushedByte of -1 means no byte is held. A held byte is returned and cleared before the
	/// underlying stream is read.
	/// </summary>
	public override int ReadByte()
	{
		if (pushedByte != -1)
		{
			int result = pushedByte;
			pushedByte = -1;
			return result;
		}
		return base.ReadByte();
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		if (pushedByte != -1)
		{
			// Only the held byte is returned, so callers must loop to get more. A zero count
			// leaves the byte held.
			if (count > 0)
			{
				buffer[offset] = (byte)pushedByte;
				pushedByte = -1;
				return 1;
			}
		}
		return base.Read(buffer, offset, count);
	}
}
