using System;
using System.Runtime.InteropServices;

namespace UsdDataConverter.Models.SystemHalf
{
    /// <summary>
    /// IEEE 754 half-precision number: 1 sign bit, 5 exponent bits, 10 mantissa bits, two bytes in
    /// memory, so an array of them can be copied into USD's half-based types.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Half
    {
        private readonly ushort _bits;

        /// <summary>Rounds to the nearest half, ties to even; too large values become infinity.</summary>
        public Half(float value)
        {
            var bits = (uint)BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
            var sign = (bits >> 16) & 0x8000;
            var floatExponent = (int)((bits >> 23) & 0xff);
            var mantissa = bits & 0x7fffff;
            var exponent = floatExponent - 127 + 15;

            if (floatExponent == 0xff)
                _bits = (ushort)(sign | 0x7c00 | (mantissa != 0 ? 0x200u : 0));
            else if (exponent >= 31)
                _bits = (ushort)(sign | 0x7c00);
            else if (exponent <= 0)
                _bits = exponent < -10 ? (ushort)sign : (ushort)(sign | Round(mantissa | 0x800000, 14 - exponent));
            else
                _bits = (ushort)(sign | Round(((uint)exponent << 23) | mantissa, 13));
        }

        private static uint Round(uint value, int shift)
        {
            var result = value >> shift;
            var rest = value & ((1u << shift) - 1);
            var half = 1u << (shift - 1);
            return rest > half || rest == half && (result & 1) != 0 ? result + 1 : result;
        }
    }
}
