/*
 * Builds the character string for a Code 128 font from text in code set B: a start symbol, the
 * text characters themselves, a weighted checksum symbol and a stop symbol. Only characters from
 * space to tilde are accepted.
 */
using System;
using System.Text;

namespace MethodicDescriptionLib.Publication
{
    /// <summary>
    /// Строка для шрифта Code 128 (набор B): старт, данные, контрольный символ, стоп.
    /// </summary>
    public static class Code128
    {
        private const int StartB = 104;
        private const int Stop = 106;

        public static string Encode(string text)
        {
            StringBuilder result = new StringBuilder().Append(Symbol(StartB));
            int checksum = StartB;
            for (int i = 0; i < text.Length; i++)
            {
                int value = text[i] - 32;
                if (value < 0 || value > 94)
                    throw new ArgumentException("Code 128 B can't encode the character " + text[i]);
                // Each value is weighted by its 1-based position: "AB" gives 104 + 33*1 + 34*2 =
                // 205, and 205 % 103 = 102.
                checksum += value * (i + 1);
                result.Append(text[i]);
            }
            return result.Append(Symbol(checksum % 103)).Append(Symbol(Stop)).ToString();
        }

        private static char Symbol(int value)
        {
            // Values below 95 map to ASCII by adding 32; larger values are shifted by 100, so
            // checksum 102 becomes char 202 and stop 106 becomes char 206.
            return (char)(value < 95 ? value + 32 : value + 100);
        }
    }
}
