/*
 * Holds serial connection settings, which ParseConnOption overwrites field by field, leaving the
 * constructor defaults in place for any part the option omits. ToString writes the same
 * colon-separated layout that the com pattern reads back.
 */
using System;
using System.IO.Ports;

using ORiN2.CAO.Provider.Utility;

namespace ConnOptParserEx
{
    public class ParamConnCom : ParamConn
    {
        public ParamConnCom()
               : base()
        {
            Type = ConnType.COM;
            PortNo = 1;
            BaudRate = 19200;
            Parity = Parity.None;
            DataBits = 8;
            StopBits = StopBits.One;
            Flow = Handshake.XOnXOff;

        }

        public int PortNo { get; set; }

        public int BaudRate { get; set; }

        public Parity Parity { get; set; }

        public int DataBits { get; set; }

        public StopBits StopBits { get; set; }

        public Handshake Flow { get; set; }

        /// <summary>
        /// With the constructor defaults, the text after Type is ":1:19200:n:8:1:1", with flow
        /// printed as the Handshake number. StopBits.None prints as 0, a value the parser's
        /// stop-bit check does not accept back.
        /// </summary>
        public override string ToString()
        {
            string par, sbit;
            switch (Parity)
            {
                case Parity.Odd: par = "o"; break;
                case Parity.Even: par = "e"; break;
                case Parity.Mark: par = "m"; break;
                case Parity.Space: par = "s"; break;
                case Parity.None:
                default: par = "n"; break;
            }
            switch (StopBits)
            {
                case StopBits.One: sbit = "1"; break;
                case StopBits.OnePointFive: sbit = "1.5"; break;
                case StopBits.Two: sbit = "2"; break;
                case StopBits.None:
                default: sbit = "0"; break;
            }

            return string.Format("Conn={0}:{1}:{2}:{3}:{4}:{5}:{6}",
                     Type.ToString(), PortNo, BaudRate, par, DataBits, sbit, (int)Flow);
        }
    }
}
