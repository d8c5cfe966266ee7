/*
 * Serializable serial line parameters whose defaults are 9600 baud, 8 data bits, no parity, one
 * stop bit, and DTR and RTS off; ComName has no default.
 */
using System;
using System.IO.Ports;

namespace AlertNursesSetup.Setting
{
    /// <summary>
    /// Serial line the ESPA device is connected to.
    /// </summary>
    [Serializable]
    public class ComPortSetting
    {
        /// <summary>
        /// Each member's value is its own baud rate, so casting it to int gives the number, e.g.
        /// 9600.
        /// </summary>
        public enum LineSpeed
        {
            Baud1200 = 1200,
            Baud2400 = 2400,
            Baud4800 = 4800,
            Baud9600 = 9600,
            Baud19200 = 19200,
            Baud38400 = 38400,
            Baud57600 = 57600,
            Baud115200 = 115200
        }

        public string ComName { get; set; }
        /// <summary>
        /// BaudRate is a plain int, so a rate outside LineSpeed is not rejected here.
        /// </summary>
        public int BaudRate { get; set; } = (int)LineSpeed.Baud9600;
        public Parity Parity { get; set; } = Parity.None;
        public StopBits StopBits { get; set; } = StopBits.One;
        public int DataBits { get; set; } = 8;
        public bool DTR { get; set; }
        public bool RTS { get; set; }
        public int CommandInterval { get; set; } = 1;
    }
}
