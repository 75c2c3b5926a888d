// Stand-in for the DORVATIX PIA4850 power-supply controller, which is not to be had here.
// It keeps what reached it for the life of the process: each line, and each NAME value setting,
// and answers NAME? with the stored value (0 where none is stored) and *IDN? with its identity,
// while Answering, which a test may clear to have it answer nothing.
using System;
using System.Collections.Generic;

namespace Ivi.Visa.Interop
{
    public class Pia4850StandIn
    {
        private static readonly Dictionary<string, Pia4850StandIn> devices = new Dictionary<string, Pia4850StandIn>();
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        private Pia4850StandIn(string resourceName)
        {
            this.ResourceName = resourceName;
            this.Lines = new List<string>();
            this.Answering = true;
        }

        public string ResourceName { get; private set; }

        public List<string> Lines { get; private set; }

        public bool Answering { get; set; }

        public VisaSessionStandIn Session { get; internal set; }

        public static Pia4850StandIn At(string resourceName)
        {
            lock (devices)
            {
                Pia4850StandIn device;
                if (!devices.TryGetValue(resourceName, out device))
                {
                    device = new Pia4850StandIn(resourceName);
                    devices[resourceName] = device;
                }
                return device;
            }
        }

        // Takes one line and gives back the answer that the next read gets, or null.
        internal string Receive(string line)
        {
            Console.Error.WriteLine("{0} <- {1}", this.ResourceName, line);
            this.Lines.Add(line);
            if (!this.Answering)
            {
                return null;
            }
            if (line == "*IDN?")
            {
                return string.Format("DORVATIX,PIA4850,{0},1.00", this.ResourceName);
            }
            if (line.EndsWith("?"))
            {
                string value;
                return this.settings.TryGetValue(line.TrimEnd('?'), out value) ? value : "0";
            }
            int space = line.IndexOf(' ');
            if (space > 0)
            {
                this.settings[line.Substring(0, space)] = line.Substring(space + 1);
            }
            return null;
        }
    }
}
