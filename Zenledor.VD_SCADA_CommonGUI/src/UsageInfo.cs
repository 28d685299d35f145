/*
 * Builds a help text with the caption, a blank line and one line per switch: the switch name and
 * its help text, then notes for required switches and defaults. The text is shown in an
 * information MessageForm with no owner.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zenledor.VD_SCADA_CommonGUI
{
    /// <summary>
    /// Shows a program's switches with their help, and which are required or have a default.
    /// </summary>
    public static class UsageInfo
    {
        public static void Show(string caption, IEnumerable<KeyValuePair<string, string>> switchHelp,
                                IEnumerable<string> required, IEnumerable<KeyValuePair<string, string>> defaults)
        {
            var lines = new List<string> { caption, string.Empty };
            foreach (KeyValuePair<string, string> help in switchHelp)
            {
                string line = help.Key + help.Value;
                if (required != null && required.Contains(help.Key))
                    line += " (required)";
                // A default matches only by exact == on the key, and every matching entry adds a
                // note, so a repeated key adds several; a switch "/Port:" with help " port" and
                // default "8080" gives "/Port: port (default: 8080)".
                if (defaults != null)
                    foreach (KeyValuePair<string, string> nameDefault in defaults)
                        if (nameDefault.Key == help.Key)
                            line += " (default: " + nameDefault.Value + ")";
                lines.Add(line);
            }
            MessageForm.Show(null, lines.ToArray(), MessageType.Information);
        }
    }
}
