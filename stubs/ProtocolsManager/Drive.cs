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

        /// <summary>
        /// The registers written so far; an unwritten address reads 0.
        /// </summary>
        private readonly Dictionary<ushort, ushort> registers = new Dictionary<ushort, ushort>();

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the drive answering at the slave address.
        /// </summary>
        public Drive(byte slaveAddress)
        {
            this.SlaveAddress = slaveAddress;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The slave address the drive answers at.
        /// </summary>
        public byte SlaveAddress { get; }

        /// <summary>
        /// The register at the address; each write is printed.
        /// </summary>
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
