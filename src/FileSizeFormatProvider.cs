/*
 * Formats byte counts as sizes through string.Format with this object as the provider, for example
 * string.Format(provider, "{0:MB1}", n). GetFormat hands itself out as the ICustomFormatter, so
 * every placeholder reaches Format. Codes starting with KB, MB, GB or AT in any case divide by
 * powers of 1024 and append the unit, and the rest of the code sets the decimal places. Any other
 * code or argument type goes to the argument's own formatting.
 */
using System;

namespace ToolBox
{
    // FileSizeFormatProvider inspired by http://msdn.microsoft.com/de-de/library/system.iformatprovider.aspx
    public class FileSizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        /// <summary>
        /// Sizes use binary multiples: 1 KB = 1024 bytes, 1 MB = 1048576 and 1 GB = 1073741824.
        /// </summary>
        private static readonly decimal KB = 1024M;
        private static readonly decimal MB = KB * 1024;
        private static readonly decimal GB = MB * 1024;
        public object GetFormat(Type formatType)
        {
            if (formatType == typeof(ICustomFormatter))
            {
                return this;
            }
            return null;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format) || (!format.StartsWith("KB", StringComparison.OrdinalIgnoreCase) && !format.StartsWith("MB", StringComparison.OrdinalIgnoreCase) && !format.StartsWith("GB", StringComparison.OrdinalIgnoreCase) && !format.StartsWith("AT", StringComparison.OrdinalIgnoreCase)))
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            // Only long, decimal and int are scaled; other numbers, such as double, are passed
            // with the code unchanged to their own formatting.
            if (!(arg is long || arg is decimal || arg is int))
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            decimal size;
            try
            {
                size = Convert.ToDecimal(arg);
            }
            catch (InvalidCastException)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            string suffix;
            switch (format.Substring(0, 2).ToUpper())
            {
                case "KB":
                    size /= KB;
                    suffix = "KB";
                    break;
                case "MB":
                    size /= MB;
                    suffix = "MB";
                    break;
                case "GB":
                    size /= GB;
                    suffix = "GB";
                    break;
                case "AT":
                    // AT picks the largest unit the size strictly exceeds: 1536 gives 1.50KB,
                    // while exactly 1024 stays 1,024.00Bytes with digits grouped per the current
                    // culture.
                    if (size > GB)
                    {
                        size /= GB;
                        suffix = "GB";
                    }
                    else if (size > MB)
                    {
                        size /= MB;
                        suffix = "MB";
                    }
                    else if (size > KB)
                    {
                        size /= KB;
                        suffix = "KB";
                    }
                    else
                    {
                        suffix = "Bytes";
                    }
                    break;
                default:
                    suffix = "Bytes";
                    break;
            }

            // The text after the two letters goes straight into an N format, so "KB" gives two
            // decimals, "GB0" none and "MB3" three; the unit follows with no space, e.g. 1536 with
            // "KB1" gives 1.5KB.
            var precision = format.Substring(2);
            if (string.IsNullOrEmpty(precision))
                precision = "2";

            return string.Format("{0:N" + precision + "}{1}", size, suffix);

        }

        private static string DefaultFormat(string format, object arg, IFormatProvider formatProvider)
        {
            // Uses the argument's IFormattable formatting with the original code, otherwise its
            // ToString, and an empty string for null.
            var formattableArg = arg as IFormattable;
            if (formattableArg != null)
            {
                return formattableArg.ToString(format, formatProvider);
            }
            return arg == null ? string.Empty : arg.ToString();
        }

    }
}
