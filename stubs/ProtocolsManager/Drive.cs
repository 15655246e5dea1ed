// Stand-in for the drive (ATV212): a table of 16-bit registers by address, answering at one slave address.
using System;
using System.Collections.Generic;

namespace DriveStandIn
{
    /// <summary>
    /// The drive: registers by address. It stores what is written and does not act on it.
    /// </summary>
    public class Drive
    {
        #region Fields

        private readonly Dictionary<ushort, ushort> registers = new Dictionary<ushort, ushort>();

        #endregion

        #region Constructor

        public Drive(byte slaveAddress)
        {
            this.SlaveAddress = slaveAddress;
        }

        #endregion

        #region Properties

        public byte SlaveAddress { get; }

        public ushort this[ushort address]
        {
            get
            {
                lock (this.registers)
                {
                    ushort value;
                    return this.registers.TryGetValue(address, out value) ? value : (ushort)0;
                }
            }
            set
            {
                lock (this.registers)
                {
                    this.registers[address] = value;
                    Console.Out.WriteLine("drive write 0x{0:X4} = 0x{1:X4} ({1})", address, value);
                }
            }
        }

        #endregion
    }
}
