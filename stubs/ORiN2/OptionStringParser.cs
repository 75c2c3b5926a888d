// Working replacement for the ORiN2 SDK's OptionStringParser (ORiN2.CAO.Provider.Utility), which no registry serves.
// It parses an ORiN option string: Key=Value pairs separated by commas, keys matched without regard to case.
using System;
using System.Collections.Generic;

namespace ORiN2.CAO.Provider.Utility
{
    public class OptionStringParser
    {
        private readonly Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public OptionStringParser(string option)
        {
            foreach (string pair in (option ?? "").Split(','))
            {
                int separator = pair.IndexOf('=');
                string key = (separator < 0) ? pair.Trim() : pair.Substring(0, separator).Trim();
                if (key.Length > 0)
                {
                    this.options[key] = (separator < 0) ? "" : pair.Substring(separator + 1).Trim();
                }
            }
        }

        public string this[string key]
        {
            get { return this.GetOption(key); }
        }

        public bool ContainsKey(string key)
        {
            return this.options.ContainsKey(key);
        }

        public string GetOption(string key)
        {
            string value;
            return this.options.TryGetValue(key, out value) ? value : null;
        }
    }
}
