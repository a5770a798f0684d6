using System.IO;

/// <summary>
/// Reads the game's binary resources, which are stored big-endian. Each read throws
/// EndOfStreamException at the end of the stream, which the truncated-file handling relies on.
/// </summary>
public static class BinaryHelper
{
	/// <summary>
	/// Signed 16-bit, so vertex coordinates may be negative.
	/// </summary>
	public static int ReadShort(ref BinaryReader reader)
	{
		byte[] b = ReadBytes(ref reader, 2);
		return (short)((b[0] << 8) | b[1]);
	}
	
	public static int ReadByte(ref BinaryReader reader)
	{
		return reader.ReadByte();
	}
	
	public static int ReadInt32(ref BinaryReader reader)
	{
		byte[] b = ReadBytes(ref reader, 4);
		return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
	}
	
	static byte[] ReadBytes(ref BinaryReader reader, int count)
	{
		byte[] b = reader.ReadBytes(count);
		if(b.Length < count)
		{
			throw new EndOfStreamException();
		}
		return b;
	}
}
