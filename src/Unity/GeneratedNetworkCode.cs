using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace Unity
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class GeneratedNetworkCode
	{
		public GeneratedNetworkCode()
		{
		}

		/// <summary>
		/// Reads what the writers below produce: a ushort count, then that many packed values. A
		/// count of zero gives an empty array, never null.
		/// </summary>
		public static int[] _ReadArrayInt32_None(NetworkReader reader)
		{
			ushort num = reader.ReadUInt16();
			if (num == 0)
			{
				return new int[0];
			}
			int[] array = new int[(int)num];
			for (int i = 0; i < num; i++)
			{
				ref int ptr = ref array[i];
				// The uint round trip keeps negative values intact, since the writers cast them to
				// uint unchanged.
				ptr = (int)reader.ReadPackedUInt32();
			}
			return array;
		}

		public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value)
		{
			// Null goes out as count zero, so the reader gets back an empty array rather than
			// null.
			if (value == null)
			{
				writer.Write((ushort)0);
				return;
			}
			ushort num = (ushort)value.Length;
			writer.Write(num);
			for (ushort num2 = 0; num2 < value.Length; num2 += 1)
			{
				writer.WritePackedUInt32((uint)value[(int)num2]);
			}
		}

		/// <summary>
		/// Writes the same wire format as _WriteArrayInt32_None.
		/// </summary>
		public static void mu(NetworkWriter writer, int[] value)
		{
			if (value == null)
			{
				writer.Write((ushort)0);
				return;
			}
			ushort num = (ushort)value.Length;
			writer.Write(num);
			for (ushort num2 = 0; num2 < value.Length; num2 += 1)
			{
				writer.WritePackedUInt32((uint)value[(int)num2]);
			}
		}

		public static void mv(NetworkWriter writer, int[] value)
		{
			if (value == null)
			{
				writer.Write((ushort)0);
				return;
			}
			ushort num = (ushort)value.Length;
			writer.Write(num);
			for (ushort num2 = 0; num2 < value.Length; num2 += 1)
			{
				writer.WritePackedUInt32((uint)value[(int)num2]);
			}
		}

		public static void mw(NetworkWriter writer, int[] value)
		{
			if (value == null)
			{
				writer.Write((ushort)0);
				return;
			}
			ushort num = (ushort)value.Length;
			writer.Write(num);
			for (ushort num2 = 0; num2 < value.Length; num2 += 1)
			{
				writer.WritePackedUInt32((uint)value[(int)num2]);
			}
		}
	}
}
