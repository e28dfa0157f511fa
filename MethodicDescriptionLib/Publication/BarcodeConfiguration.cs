using System;
using System.Collections.Generic;
using System.Text;

namespace MethodicDescriptionLib.Publication
{
    /// <summary>
    /// Настройки штрих-кодирования серии: длина штрих-кода и принтер наклеек.
    /// </summary>
    public class BarcodeConfiguration
    {
        public int BarcodeSize { get; set; }

        public string BarcodePrinter { get; set; }

        /// <summary>
        /// Раскладывает значения по порядку в штрих-коды не длиннее BarcodeSize знаков; значение не делится между штрих-кодами.
        /// </summary>
        public IEnumerable<string> GenerateBarcodesAlt(BarcodeValue[] values)
        {
            List<string> barcodes = new List<string>();
            StringBuilder barcode = new StringBuilder();
            foreach (BarcodeValue value in values)
            {
                string token = value.Encode();
                if (token.Length > BarcodeSize)
                    throw new ArgumentException((value.IsText ? "name is too long: " : "number is too long: ") + token);
                if (barcode.Length + token.Length > BarcodeSize)
                {
                    barcodes.Add(barcode.ToString());
                    barcode.Clear();
                }
                barcode.Append(token);
            }
            if (barcode.Length > 0)
                barcodes.Add(barcode.ToString());
            return barcodes;
        }
    }
}
