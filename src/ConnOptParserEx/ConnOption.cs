/*
 * Connection-parameter classes that GetConnectOption returns and that the controller branches on
 * through Type. ParamConn holds only the connection type; its constructor is protected, so it can
 * only be created through a subclass. Clone is a MemberwiseClone, so a copied Ethernet option
 * shares its IPAddress objects with the original.
 */
using System;
using ORiN2.CAO.Provider.Utility;
using System.Net;

namespace ConnOptParserEx
{
    public class ParamConn
    {
        protected ParamConn() { }

        public ConnType Type { get; set; }

        public virtual ParamConn Clone()
        {
            return (ParamConn)this.MemberwiseClone();
        }
    }

    public class ParamConnEth : ParamConn
    {
        public ParamConnEth()
        {
            this.Type = ConnType.ETH;
            this.DestIP = IPAddress.Loopback;
            this.DestPort = 5001;
            this.SrcIP = IPAddress.None;
            this.SrcPort = 0;
        }

        public IPAddress DestIP { get; set; }

        public int DestPort { get; set; }

        public IPAddress SrcIP { get; set; }

        public int SrcPort { get; set; }

        public override string ToString()
        {
            return string.Format("Conn={0}:{1}:{2}:{3}:{4}",
                                    this.Type.ToString(),
                                    (this.DestIP == null) ? "null" : this.DestIP.ToString(),
                                    this.DestPort,
                                    (this.SrcIP == null) ? "null" : this.SrcIP.ToString(),
                                    this.SrcPort);
        }
    }

    public class ParamConnUsb : ParamConn
    {
        /// <summary>
        /// SerialNo and ModelNo stay null until set, and ToString prints a null as empty text.
        /// </summary>
        public ParamConnUsb()
        {
            this.Type = ConnType.USB;
        }

        public string SerialNo { get; set; }
        public string ModelNo { get; set; }


        public override string ToString()
        {
            // Prints the serial number before the model, for example "Conn=USB:ABC123:MODEL".
            return string.Format("Conn={0}:{1}:{2}",
                                    this.Type.ToString(),
                                    this.SerialNo,
                                    this.ModelNo);
        }
    }
}
