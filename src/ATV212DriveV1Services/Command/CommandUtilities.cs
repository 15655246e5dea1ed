/*
 * Bit and byte conversions used to build the drive's command word. A ushort is turned into its two
 * bytes and wrapped in a BitArray, so one bit can be read or changed, then packed back into a
 * ushort. SetBit returns a new value rather than changing its argument, so callers reassign the
 * result.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;

namespace ATV212DriveV1Services.Command
{
    /// <summary>
    /// static class with extension class. Services does not have direct access on ushort methods Encoding/converting Values
    /// </summary>
    public static class CommandUtilities
    {

        /// <summary>
        /// convert a ushort command word value to a byte array (command word values )
        /// </summary>
        /// <param name="value">command word value</param>
        /// <returns>array of values</returns>
        public static byte[] GetBytes(ushort value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// set bit in ushort command value .
        /// dependend on command word builder
        /// </summary>
        /// <param name="commandWord">ushort command word value</param>
        /// <param name="index">index witch needs to be modified</param>
        /// <param name="value">command modified to activate
        ///     if true the bit will be activated
        ///     if false the bit wil be deactivated</param>
        /// <returns>ushort command value witch includes action command to active on device</returns>
        public static ushort SetBit(ushort commandWord, int index, bool value)
        {
            // convert commandWord into BitArray
            BitArray arrayControl = new BitArray(BitConverter.GetBytes(commandWord));

            byte[] array = null;
            if (arrayControl.Count >= index)
            {
                // With little-endian bytes, index counts from the least significant bit: SetBit(0,
                // 10, true) gives 0x0400 = 1024, and SetBit(0xC400, 10, false) gives 0xC000.
                arrayControl.Set(index, value);
                // convert bits to bytes
                array = new byte[arrayControl.Count];
                // The byte array is sized by the bit count, 16 for a ushort, but CopyTo fills only
                // the first two bytes, and GetUInt16 reads only those.
                arrayControl.CopyTo(array, 0);
            }


            return GetUInt16(array);
        }

        /// <summary>
        /// returns if bit on ushort is true or false
        /// </summary>
        /// <param name="commandWord">ushort control command </param>
        /// <param name="index">selected bit value</param>
        /// <returns>true if bit is activated; false otherwide</returns>
        public static bool GetBit(ushort commandWord, int index)
        {
            bool bit = false;
            BitArray arrayControl = new BitArray(BitConverter.GetBytes(commandWord));

            if (arrayControl.Count >= index)
            {
                // Uses the same bit numbering as SetBit: in 0xC000, bit 15 is true and bit 10 is
                // false.
                bit = arrayControl.Get(index);
            }
            return bit;
        }

        /// <summary>
        /// Convert the bytes array value to unshort value(16 bits)
        /// </summary>
        /// <param name="value">bytes array value</param>
        /// <returns>Ushort value(16 bits)</returns>
        public static ushort GetUInt16(byte[] value)
        {
            // Reads the first two bytes in machine byte order; a null array, or one shorter than
            // two bytes, makes BitConverter throw.
            return BitConverter.ToUInt16(value, 0);
        }

        /// <summary>
        /// convert bits into byte array
        /// </summary>
        /// <param name="bits">the bit array</param>
        /// <returns>bit array  converted</returns>
        public static byte[] GetBytes(BitArray bits)
        {
            // CopyTo packs eight bits per byte.
            byte[] bytes = new byte[(bits.Count + 7) / 8];
            bits.CopyTo(bytes, 0);
            return bytes;
        }
        
    }
}
