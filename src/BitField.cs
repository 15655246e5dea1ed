/*
 * Static helpers that test, set and clear single bits in byte, ushort and uint values using a
 * power-of-two mask, and that map a flat bit position to a byte index and a bit offset.
 * Out-of-range bit indexes never throw: Enable and Disable return 0, and IsTrue returns false.
 */
using System;

public class BitField
{
    /// <summary>
    /// Clears bit byIndex and returns the new byte: Disable(7, 1) leaves 5. An index of 8 or more
    /// returns 0 and leaves byValue unchanged.
    /// </summary>
    public static byte Disable(ref byte byValue, byte byIndex)
    {
        if (byIndex >= 8)
        {
            return 0;
        }
        byte mask = (byte)Math.Pow(2, byIndex);
        byValue = (byte)(byValue & ~mask);
        return byValue;
    }

    /// <summary>
    /// Sets bit byIndex and returns the new byte: Enable(1, 2) gives 5. An index of 8 or more
    /// returns 0 and leaves byValue unchanged.
    /// </summary>
    public static byte Enable(ref byte byValue, byte byIndex)
    {
        if (byIndex >= 8)
        {
            return 0;
        }
        byte mask = (byte)Math.Pow(2, byIndex);
        byValue = (byte)(byValue | mask);
        return byValue;
    }

    /// <summary>
    /// Byte and ushort arguments widen to uint here, so only the 32-bit range check applies, and an
    /// index of 32 or more gives true.
    /// </summary>
    public static bool IsFalse(uint iValue, byte byIndex)
    {
        return !IsTrue(iValue, byIndex);
    }

    public static bool IsTrue(byte byValue, byte byIndex)
    {
        if (byIndex >= 8)
        {
            return false;
        }
        return IsTrue((uint)byValue, byIndex);
    }

    public static bool IsTrue(ushort iValue, byte byIndex)
    {
        if (byIndex >= 16)
        {
            return false;
        }
        return IsTrue((uint)iValue, byIndex);
    }

    public static bool IsTrue(uint iValue, byte byIndex)
    {
        if (byIndex >= 32)
        {
            return false;
        }
        // Math.Pow(2, 3) = 8 masks bit 3; the bit is set when the masked value equals the mask.
        uint mask = (uint)Math.Pow(2, byIndex);
        return (iValue & mask) == mask;
    }

    /// <summary>
    /// Splits a flat bit position into a byte index and a bit offset: position 10 gives byte 1 and
    /// bit 2, or bit 5 when bReverse counts from the most significant bit.
    /// </summary>
    public static void RetrievePosition(int iPositionIn, ref int iIndexOut, ref int iOutBitPos, bool bReverse)
    {
        if (bReverse)
        {
            iOutBitPos = 7 - iPositionIn % 8;
        }
        else
        {
            iOutBitPos = iPositionIn % 8;
        }
        iIndexOut = iPositionIn / 8;
    }
}
