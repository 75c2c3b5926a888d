// Stand-in for VISA COM (Ivi.Visa.Interop), which no registry serves: only the members that the provider calls.
// ResourceManager.Open hands out a session on the stand-in PIA4850 device kept under that resource name.
using System;
using System.Runtime.InteropServices;

namespace Ivi.Visa.Interop
{
    public interface IBaseMessage
    {
    }

    public interface IVisaSession
    {
    }

    public interface IResourceManager3
    {
        IVisaSession Open(string resourceName, AccessMode mode, int openTimeout, string optionString);
    }

    public class ResourceManager : IResourceManager3
    {
        /// <summary>
        /// Any resource name opens here, and the mode, timeout and option string are ignored; VISA
        /// COM fails on a resource with no instrument and honours the access mode and open timeout.
        /// </summary>
        public IVisaSession Open(string resourceName, AccessMode mode, int openTimeout, string optionString)
        {
            Pia4850StandIn device = Pia4850StandIn.At(resourceName);
            device.Session = new VisaSessionStandIn(device);
            return device.Session;
        }
    }

    // A session on the stand-in device: it implements the provider's own IMessage and ISerial.
    public class VisaSessionStandIn : IMessage, ISerial
    {
        private readonly Pia4850StandIn device;
        private string answer;

        public VisaSessionStandIn(Pia4850StandIn device)
        {
            this.device = device;
        }

        public bool IsClosed { get; private set; }
        public bool IsLocked { get; private set; }
        public bool SendEndEnabled { get; set; }
        public byte TerminationCharacter { get; set; }
        public bool TerminationCharacterEnabled { get; set; }
        public int BaudRate { get; set; }
        public short DataBits { get; set; }
        public SerialFlowControl FlowControl { get; set; }
        public SerialParity Parity { get; set; }
        public SerialStopBits StopBits { get; set; }

        public string LockRsrc(AccessMode type, int lockTimeout, string requestedKey)
        {
            this.IsLocked = true;
            return requestedKey;
        }

        public void UnlockRsrc()
        {
            this.IsLocked = false;
        }

        public void Close()
        {
            this.IsClosed = true;
        }

        public int WriteString(string buffer)
        {
            this.answer = this.device.Receive(buffer.TrimEnd('\r', '\n'));
            return buffer.Length;
        }

        public string ReadString(int count)
        {
            if (this.answer == null)
            {
                throw new COMException("Timeout expired before operation completed.");
            }
            string response = this.answer + (char)this.TerminationCharacter;
            this.answer = null;
            return response.Substring(0, Math.Min(count, response.Length));
        }
    }
}
