using System;
using System.Resources;
using Assemble.Public.Data.Projects;

namespace WelmeTec
{
    internal static class Utilites
    {
        internal static string GetExceptionMessage(Exception ex)
        {
            string msg = ex.Message;
            if (ex.InnerException != null)
                msg += "\n" + GetExceptionMessage(ex.InnerException);

            return msg;
        }


        public static string ToSignificantDigits(this double value, int significant_digits)
        {
            // This uses rounding so it is not 'floor'. Returns a string.

            // get initial value rounded to significant digits (6.6) - sig-dig 2 = 6.6 * 10^5 (the G format specifier means use significant digits)
            string result = Convert.ToDouble(string.Format("{0:G" + significant_digits.ToString() + "}", value)).ToString("F99");
            // strip off trailing zeros
            result = result.TrimEnd(new char[] { '0' });
            // remove the sign and all leading zeros
            string separator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            string stripped = result.Replace(separator, "").TrimStart(new char[] { '-', '0' });
            
            // if there are fewer significant_digits than 'stripped' then pad with zeros
            if (significant_digits > stripped.Length)
            {
                result += new String('0', significant_digits - stripped.Length);
            }
            // if there are more significant_digits than 'stripped', but it has a trailing separator, remove it - eg 10. vs 10.0
            else if(significant_digits < stripped.Length && result.EndsWith(separator))
            {
                    result = result.Substring(0, result.Length - 1); //remove last character
            }
            return result;
        }
    }
}
