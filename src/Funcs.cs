/*
 * Static helpers for bytes and small integers: splitting nibbles, reading or setting one bit
 * through BitArray, decoding relative encoder values and checking or clamping ranges.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DradeTia
{
	class Funcs
	{
		public static byte GetMSB(byte b)
		{
			// Returns the high nibble, so 0xA5 gives 0x0A.
			return (byte)((b & 0xF0) >> 4);
		}

		public static byte GetLSB(byte b)
		{
			return (byte)(b & 0x0F);
		}

		public static bool GetBit(byte b, int bitNumber)
		{
			// In BitArray, bit 0 is the least significant bit of the byte.
			var bits = new BitArray(new byte[] { b });
			return bits.Get(bitNumber);
		}

		public static byte SetBit(byte b, int bitNumber, bool set = true)
		{
			var bits = new BitArray(new byte[] { b });
			bits.Set(bitNumber, set);
			var ret = new byte[1];
			bits.CopyTo(ret, 0);
			return ret[0];
		}

		public static int DecodeEncoder(int decoderOutput)
		{
			// Values below 64 are positive steps and values from 64 up are negative: 5 → 5, 64 →
			// 0, 65 → −1.
			if (decoderOutput < 64)
				return decoderOutput;
			return (decoderOutput - 64) * -1;
		}

		public static bool IsInBetween(int val, int min, int max)
		{
			// Both bounds are exclusive here, whereas IsInRange accepts min and max themselves.
			return (val > min) && (val < max);
		}

		public static int IsInRange(int val, int min, int max, int defaultVal)
		{
			if(val < min || val > max)
				return defaultVal;
			return val;
		}

		public static int ValueToMidiBoundaries(int val)
		{
			if (val > 127)
				return 127;
			if (val < 0)
				return 0;
			return val;
		}
	}
}
