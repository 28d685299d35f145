using System;
using System.Collections.Generic;

namespace Zenledor.VD_SCADA_CommonGUI
{
    /// <summary>
    /// Reads "/Name:value" switches and "/Flag" switches from a command line.
    /// </summary>
    public static class CommandLineParametersParser
    {
        /// <summary>
        /// Returns the declared switches that are present, keyed by their declared name, with the
        /// text after the name as value (empty for a switch without a colon). The name matches
        /// regardless of case; other arguments, such as the program path, are skipped. A missing
        /// required switch throws ArgumentException; a missing switch with a default gets it.
        /// </summary>
        public static Dictionary<string, string> Parse(IEnumerable<string> args, IEnumerable<string> names,
                                                       IEnumerable<string> required,
                                                       IEnumerable<KeyValuePair<string, string>> defaults)
        {
            var result = new Dictionary<string, string>();
            foreach (string arg in args)
                foreach (string name in names)
                    if (arg.StartsWith(name, StringComparison.OrdinalIgnoreCase) && (name.EndsWith(":") || arg.Length == name.Length))
                        result[name] = arg.Substring(name.Length);

            if (required != null)
                foreach (string name in required)
                    if (!result.ContainsKey(name))
                        throw new ArgumentException(name);

            if (defaults != null)
                foreach (KeyValuePair<string, string> nameDefault in defaults)
                    if (!result.ContainsKey(nameDefault.Key))
                        result.Add(nameDefault.Key, nameDefault.Value);
            return result;
        }
    }
}
