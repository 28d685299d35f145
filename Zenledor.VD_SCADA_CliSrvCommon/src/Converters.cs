using System;
using System.Globalization;

namespace Zenledor.VD_SCADA_CliSrvCommon
{
    public class Converters
    {
        /// <summary>
        /// Converts the string to double.
        /// </summary>
        /// <param name="value">The value.</param>
        public static Double ConvertStringToDouble(String value)
        {
            return Convert.ToDouble(LocaleStringDouble(value));
        }

        /// <summary>
        /// Locales the string double.
        /// </summary>
        /// <param name="value">The value.</param>
        public static String LocaleStringDouble(String value)
        {
            // Both "." and "," become the current culture's decimal separator, so "1.5" and "1,5"
            // parse alike. Input must not hold group separators: "1,234.5" would become "1.234.5".
            string decimalSep = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            value = value.Replace(".", decimalSep);
            value = value.Replace(",", decimalSep);
            return value;
        }
    }
}
