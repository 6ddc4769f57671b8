// Stand-in for Excel's automation API: opens a .xlsx, its worksheets in the order of
// xl/workbook.xml, and saves a worksheet as an HTML page holding a table of its cell values.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat
    {
        xlHtml = 44
    }

    public class _Application
    {
        public _Application()
        {
            Workbooks = new Workbooks(this);
        }

        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook { get; internal set; }
        public _Application Application => this;

        /// <summary>
        /// Closes the open workbook; quitting again does nothing more.
        /// </summary>
        public void Quit()
        {
            // Excel's Quit ends the application, while this stub only drops the active workbook.
            ActiveWorkbook = null;
        }
    }

    public class Application : _Application
    {
    }

    public class Workbooks
    {
        private static readonly XNamespace x = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private readonly _Application application;

        internal Workbooks(_Application application)
        {
            this.application = application;
        }

        /// <summary>
        /// Every option after the file name is ignored here, whereas Excel applies arguments such
        /// as ReadOnly and Password.
        /// </summary>
        public Workbook Open(string Filename, params object[] options)
        {
            application.ActiveWorkbook = Package.Read(Filename, zip =>
            {
                string[] shared = zip.GetEntry("xl/sharedStrings.xml") == null ? new string[0]
                    : Package.Part(zip, "xl/sharedStrings.xml").Root.Elements(x + "si").Select(Text).ToArray();
                return new Workbook(Package.Part(zip, "xl/workbook.xml").Descendants(x + "sheet").Select(sheet => new Worksheet(
                    (string)sheet.Attribute("name"),
                    Rows(Package.Part(zip, Package.Target(zip, "xl/workbook.xml", (string)sheet.Attribute(Package.Relationships + "id"))), shared)))
                    .ToArray());
            });
            return application.ActiveWorkbook;
        }

        /// <summary>
        /// The text of a string item, leaving out its phonetic runs.
        /// </summary>
        private static string Text(XElement item)
        {
            return string.Concat(item.Descendants(x + "t").Where(t => t.Parent.Name != x + "rPh").Select(t => t.Value));
        }

        /// <summary>
        /// The sheet's rows, each cell's value placed in the column its reference names.
        /// </summary>
        private static List<List<string>> Rows(XDocument sheet, string[] shared)
        {
            List<List<string>> rows = new List<List<string>>();
            foreach (XElement row in sheet.Descendants(x + "row"))
            {
                List<string> cells = new List<string>();
                foreach (XElement cell in row.Elements(x + "c"))
                {
                    int column = 0;
                    foreach (char letter in ((string)cell.Attribute("r") ?? "").TakeWhile(char.IsLetter))
                        column = column * 26 + letter - 'A' + 1;
                    while (cells.Count < column - 1)
                        cells.Add("");
                    string value = (string)cell.Element(x + "v");
                    switch ((string)cell.Attribute("t"))
                    {
                        case "s":
                            value = shared[int.Parse(value)];
                            break;
                        case "inlineStr":
                            value = Text(cell.Element(x + "is"));
                            break;
                    }
                    cells.Add(value ?? "");
                }
                rows.Add(cells);
            }
            return rows;
        }
    }

    public class Workbook
    {
        internal Workbook(Worksheet[] worksheets)
        {
            Worksheets = worksheets;
        }

        /// <summary>
        /// This is a zero-based array in this stub, whereas Excel's Worksheets collection is
        /// indexed from 1.
        /// </summary>
        public Worksheet[] Worksheets { get; }
    }

    public class Worksheet
    {
        private readonly List<List<string>> rows;

        internal Worksheet(string name, List<List<string>> rows)
        {
            Name = name;
            this.rows = rows;
        }

        public string Name { get; }

        public void SaveAs(string Filename, object FileFormat)
        {
            // Any format but xlHtml throws here, whereas Excel also saves in its other
            // XlFileFormat values.
            if (!XlFileFormat.xlHtml.Equals(FileFormat))
                throw new COMException("The stand-in saves only as HTML");
            Package.WritePage(Filename, Name, "<table>\n" + string.Concat(rows.Select(row => "<tr>"
                + string.Concat(row.Select(cell => "<td>" + WebUtility.HtmlEncode(cell) + "</td>")) + "</tr>\n")) + "</table>\n");
        }
    }
}
