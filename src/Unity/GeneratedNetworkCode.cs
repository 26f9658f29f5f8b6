/*
 * Serializes int arrays for UnityEngine.Networking as a ushort element count followed by each
 * element as a packed uint32. _ReadArrayInt32_None reads back the format written by
 * _WriteArrayInt32_None, mu, mv and mw, whose bodies are identical.
 */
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

		public static int[] _ReadArrayInt32_None(NetworkReader reader)
		{
			ushort count = reader.ReadUInt16();
			if (count == 0)
			{
				return new int[0];
			}
			int[] array = new int[count];
			for (int i = 0; i < count; i++)
			{
				// Casting the packed uint back to int restores negatives: -1 is written as
				// 4294967295 and read back as -1.
				array[i] = (int)reader.ReadPackedUInt32();
			}
			return array;
		}

		public static void _WriteArrayInt32_None(NetworkWriter writer, int[] value)
		{
			// A null array is written as count 0, so the reader returns an empty array, not null.
			if (value == null)
			{
				writer.Write((ushort)0);
				return;
			}
			writer.Write((ushort)value.Length);
			for (ushort i = 0; i < value.Length; i += 1)
			{
				writer.WritePackedUInt32((uint)value[i]);
			}
		}

		/// <summary>
		/// Same output as _WriteArrayInt32_None, so this writer pairs with _ReadArrayInt32_None
		/// too.
		/// </summary>
		public static void mu(NetworkWriter writer, int[] value)
		{
			if (value == null)
			{
				writer.Write((ushort)0);
				return;
			}
			writer.Write((ushort)value.Length);
			for (ushort i = 0; i < value.Length; i += 1)
			{
				writer.WritePackedUInt32((uint)value[i]);
			}
		}

		public static void mv(NetworkWriter writer, int[] value)
		{
			if (value == null)
			{
				writer.Write((ushort)0);
				return;
			}
			writer.Write((ushort)value.Length);
			for (ushort i = 0; i < value.Length; i += 1)
			{
				writer.WritePackedUInt32((uint)value[i]);
			}
		}

		public static void mw(NetworkWriter writer, int[] value)
		{
			if (value == null)
			{
				writer.Write((ushort)0);
				return;
			}
			writer.Write((ushort)value.Length);
			for (ushort i = 0; i < value.Length; i += 1)
			{
				writer.WritePackedUInt32((uint)value[i]);
			}
		}
	}
}
