/*
 * Turns one value into a self-describing token for a reagent-series barcode: a kind letter, a
 * two-digit length, then the content. Values built with a system type become R or V tokens,
 * DateTime values become six digits in yyMMdd form, strings are taken as they are, and anything
 * else is treated as a number. Every conversion uses the invariant culture, so the tokens do not
 * depend on the machine's locale.
 */
using System;
using System.Globalization;
using MethodicDescriptionLib.Enums;

namespace MethodicDescriptionLib.Publication
{
    /// <summary>
    /// Значение, которое кодируется в штрих-коде серии: число, дата, текст или системное значение.
    /// </summary>
    public class BarcodeValue
    {
        private const int MaxSignificantDigits = 9;

        /// <summary>
        /// Typed as object because the first constructor accepts any value; the kind of token is
        /// decided only when Encode runs.
        /// </summary>
        private readonly object value;
        private readonly BarcodeValueSystemType? systemType;

        /// <param name="value">число, дата (DateTime) или текст (string)</param>
        public BarcodeValue(object value)
        {
            this.value = value;
        }

        public BarcodeValue(long value, BarcodeValueSystemType systemType)
        {
            this.value = value;
            this.systemType = systemType;
        }

        public bool IsText
        {
            get { return value is string; }
        }

        /// <summary>
        /// Знак вида, длина (две цифры) и само значение; число более чем из 9 значащих цифр не кодируется.
        /// </summary>
        public string Encode()
        {
            char kind;
            string content;
            if (systemType.HasValue)
            {
                // With the two members of BarcodeValueSystemType, LASystemVersionNumber is the one
                // that gets V.
                kind = systemType == BarcodeValueSystemType.ReagentSerie ? 'R' : 'V';
                content = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            else if (value is DateTime)
            {
                kind = 'D';
                content = ((DateTime)value).ToString("yyMMdd", CultureInfo.InvariantCulture);
            }
            else if (IsText)
            {
                kind = 'T';
                content = (string)value;
            }
            else
            {
                kind = 'N';
                double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // A magnitude of 1e9 or more is refused before the decimal cast: 12.5 gives
                // content "12.5", while 1234567890 gives null and throws just below.
                content = Math.Abs(number) < 1e9 ? ((decimal)number).ToString(CultureInfo.InvariantCulture) : null;
                // Significant digits are counted after removing the sign, the point and leading
                // zeros: -0.0125 becomes "00125", then "125", which is three digits.
                if (content == null || content.Replace("-", "").Replace(".", "").TrimStart('0').Length > MaxSignificantDigits)
                    throw new ArgumentException("number is too long: " + number.ToString(CultureInfo.InvariantCulture));
            }
            // The length is formatted with at least two digits, so "AB" as text gives T02AB;
            // content of 100 characters or more would get a three-digit length.
            return kind + content.Length.ToString("00", CultureInfo.InvariantCulture) + content;
        }
    }
}
