// Stand-in for printBarcodes, which printed through Word (not available here): the same document - header lines,
// the values table and the barcodes - is written as text to a file in the temp folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace printBarcodes
{
    public class WordPrints
    {
        public string PrintBarcodes(List<KeyValuePair<string, string>> header, List<KeyValuePair<string, string>> values,
            List<string> barcodes, string valuesTitle, string barcodesTitle)
        {
            StringBuilder document = new StringBuilder();
            foreach (KeyValuePair<string, string> line in header)
                document.AppendLine(line.Key + line.Value);
            document.AppendLine().AppendLine(valuesTitle);
            foreach (KeyValuePair<string, string> row in values)
                document.AppendLine(row.Key + "\t" + row.Value);
            document.AppendLine().AppendLine(barcodesTitle);
            foreach (string barcode in barcodes)
                document.AppendLine(barcode);
            string file = Path.Combine(Path.GetTempPath(), string.Format("SerieBarcodes_{0:yyyyMMdd_HHmmss}.txt", DateTime.Now));
            File.WriteAllText(file, document.ToString(), Encoding.UTF8);
            return file;
        }
    }
}
