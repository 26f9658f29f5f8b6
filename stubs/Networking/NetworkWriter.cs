// Stand-in for UNet's message buffers: NetworkWriter and NetworkReader, little-endian, with UNet's packed-integer encoding.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		readonly MemoryStream m_stream = new MemoryStream();

		public byte[] ToArray() => m_stream.ToArray();
		public void Write(byte value) { m_stream.WriteByte(value); }
		public void Write(bool value) { Write((byte)(value ? 1 : 0)); }
		public void Write(ushort value) { Write((byte)value); Write((byte)(value >> 8)); }
		public void Write(uint value) { Write((ushort)value); Write((ushort)(value >> 16)); }
		public void Write(int value) { Write((uint)value); }
		public void Write(float value) { Write(BitConverter.SingleToUInt32Bits(value)); }
		public void Write(byte[] buffer, int count) { m_stream.Write(buffer, 0, count); }
		/// <summary>A ushort byte count, then the UTF-8 bytes; null is written as empty.</summary>
		public void Write(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
			// A string over 65535 UTF-8 bytes wraps in this ushort length with no check, unlike
			// UNet's NetworkWriter, which throws once a string passes its maximum length.
			Write((ushort)bytes.Length);
			Write(bytes, bytes.Length);
		}

		/// <summary>1 byte up to 240, 2 up to 2287, 3 up to 67823, 4 up to 2^24-1, else 5.</summary>
		public void WritePackedUInt32(uint value)
		{
			if (value <= 240) Write((byte)value);
			else if (value <= 2287) { Write((byte)((value - 240) / 256 + 241)); Write((byte)((value - 240) % 256)); }
			else if (value <= 67823) { Write((byte)249); Write((byte)((value - 2288) / 256)); Write((byte)((value - 2288) % 256)); }
			else if (value <= 16777215) { Write((byte)250); Write((ushort)value); Write((byte)(value >> 16)); }
			else { Write((byte)251); Write(value); }
		}

		/// <summary>A [SyncVar] value, by its type.</summary>
		internal void WriteObject(object value)
		{
			switch (value)
			{
				case int i: Write(i); break;
				case float f: Write(f); break;
				case bool b: Write(b); break;
				case uint u: Write(u); break;
				case string s: Write(s); break;
				case null: Write(""); break;
				default: throw new NotSupportedException("SyncVar of type " + value.GetType());
			}
		}
	}

	public class NetworkReader
	{
		readonly byte[] m_buffer;
		int m_pos;

		public NetworkReader(byte[] buffer) { m_buffer = buffer; }
		public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }

		public byte ReadByte()
		{
			if (m_pos >= m_buffer.Length) throw new IndexOutOfRangeException("NetworkReader:ReadByte out of range:" + ToString());
			return m_buffer[m_pos++];
		}
		public bool ReadBoolean() => ReadByte() != 0;
		public ushort ReadUInt16() => (ushort)(ReadByte() | ReadByte() << 8);
		public uint ReadUInt32() => ReadUInt16() | (uint)ReadUInt16() << 16;
		public int ReadInt32() => (int)ReadUInt32();
		public float ReadSingle() => BitConverter.UInt32BitsToSingle(ReadUInt32());
		public string ReadString()
		{
			int count = ReadUInt16();
			if (m_pos + count > m_buffer.Length) throw new IndexOutOfRangeException("NetworkReader:ReadString out of range:" + ToString());
			string s = Encoding.UTF8.GetString(m_buffer, m_pos, count);
			m_pos += count;
			return s;
		}

		public uint ReadPackedUInt32()
		{
			byte a0 = ReadByte();
			if (a0 < 241) return a0;
			byte a1 = ReadByte();
			if (a0 < 249) return (uint)(240 + 256 * (a0 - 241) + a1);
			byte a2 = ReadByte();
			if (a0 == 249) return (uint)(2288 + 256 * a1 + a2);
			byte a3 = ReadByte();
			if (a0 == 250) return (uint)(a1 | a2 << 8 | a3 << 16);
			return (uint)(a1 | a2 << 8 | a3 << 16 | ReadByte() << 24);
		}

		internal object ReadObject(Type type)
		{
			if (type == typeof(int)) return ReadInt32();
			if (type == typeof(float)) return ReadSingle();
			if (type == typeof(bool)) return ReadBoolean();
			if (type == typeof(uint)) return ReadUInt32();
			if (type == typeof(string)) return ReadString();
			throw new NotSupportedException("SyncVar of type " + type);
		}

		public override string ToString() => "NetworkReader pos=" + m_pos + " len=" + m_buffer.Length;
	}
}
