// Stand-in for Epl2Printer, which sent labels to a label printer (a device, not available here): each label is built
// as real EPL2 text and appended to a spool file named after the printer in the temp folder.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Epl2Printer
{
    public class Epl2LanguagePrinter
    {
        private string spoolFile;

        public void Initialize(string printer)
        {
            string name = printer ?? "printer";
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            spoolFile = Path.Combine(Path.GetTempPath(), name + ".prn");
        }

        public Epl2LabelBuilder CreateLabelBuilder()
        {
            return new Epl2LabelBuilder();
        }

        public void Print(Epl2LabelBuilder label)
        {
            File.AppendAllText(spoolFile, label.Build(), Encoding.ASCII);
        }
    }

    /// <summary>
    /// Label elements; AtCenter and AtNextLine place the element added last.
    /// </summary>
    public class Epl2LabelBuilder
    {
        private const int LabelWidth = 400;
        private const int BarcodeHeight = 60;
        private const int TextHeight = 24;

        private class Element
        {
            public bool IsBarcode;
            public string Data;
            public int X;
            public int Y;

            public int Width
            {
                get { return IsBarcode ? (Data.Length * 11 + 35) * 2 : Data.Length * 12; }
            }

            public int Height
            {
                get { return IsBarcode ? BarcodeHeight + TextHeight : TextHeight; }
            }
        }

        private readonly List<Element> elements = new List<Element>();

        public Epl2LabelBuilder BarcodeElement(string data)
        {
            elements.Add(new Element { IsBarcode = true, Data = data });
            return this;
        }

        public Epl2LabelBuilder TextElement(string text)
        {
            elements.Add(new Element { Data = text });
            return this;
        }

        public Epl2LabelBuilder AtCenter()
        {
            Element last = elements[elements.Count - 1];
            last.X = System.Math.Max(0, (LabelWidth - last.Width) / 2);
            return this;
        }

        public Epl2LabelBuilder AtNextLine()
        {
            if (elements.Count > 1)
            {
                Element previous = elements[elements.Count - 2];
                elements[elements.Count - 1].Y = previous.Y + previous.Height;
            }
            return this;
        }

        public string Build()
        {
            StringBuilder epl = new StringBuilder("\nN\n");
            foreach (Element e in elements)
            {
                string data = e.Data.Replace("\\", "\\\\").Replace("\"", "\\\"");
                if (e.IsBarcode)
                    epl.AppendFormat("B{0},{1},0,1,2,4,{2},B,\"{3}\"\n", e.X, e.Y, BarcodeHeight, data);
                else
                    epl.AppendFormat("A{0},{1},0,3,1,1,N,\"{2}\"\n", e.X, e.Y, data);
            }
            epl.Append("P1\n");
            return epl.ToString();
        }
    }
}
