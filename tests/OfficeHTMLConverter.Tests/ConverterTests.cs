/*
 * Checks Converter.ToHTML end to end. Each test zips a minimal Word, Excel, PowerPoint or Visio
 * package into a fresh temporary folder, converts it into that same folder and reads back the
 * HTML. The returned UploadedFileInfo entries are checked too: FileName names the source, plus the
 * sheet for workbooks, and WebPath is the page on disk. The last test checks the messages for
 * empty arguments, missing paths and an unsupported extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace OfficeHTMLConverter.Tests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so each test gets its own temporary folder from
    /// the field below, and Dispose removes it afterwards.
    /// </summary>
    public class ConverterTests : IDisposable
    {
        private const string Relationships = "xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"";
        private const string R = "xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"";
        private readonly string target = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            // Recursive, so the packages and every page a test converted go with the folder.
            Directory.Delete(target, true);
        }

        /// <summary>
        /// Zips the given XML parts, in the order given, into the named file in the target folder.
        /// </summary>
        private string Package(string name, params (string Part, string Xml)[] parts)
        {
            string path = Path.Combine(target, name);
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach ((string part, string xml) in parts)
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(part).Open()))
                        writer.Write(xml);
            return path;
        }

        /// <summary>
        /// Converts the file, asserts that it gives one entry named as the file, written to
        /// "<target>/<file name>.htm", and returns that page.
        /// </summary>
        private string SinglePage(string source)
        {
            UploadedFileInfo page = Assert.Single(Converter.ToHTML(source, target));
            Assert.Equal(Path.GetFileName(source), page.FileName);
            Assert.Equal(Path.Combine(target, Path.GetFileName(source) + ".htm"), page.WebPath);
            return File.ReadAllText(page.WebPath);
        }

        [Fact]
        public void WordDocumentBecomesOnePage()
        {
            // The upper-case extension checks that the file is still recognised as a Word
            // document.
            string source = Package("Report.DOCX", ("word/document.xml",
                "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>"
                + "<w:p><w:r><w:t>First </w:t></w:r><w:r><w:t>paragraph</w:t></w:r></w:p>"
                + "<w:p><w:r><w:t>Second &amp; last</w:t></w:r></w:p></w:body></w:document>"));

            string html = SinglePage(source);
            Assert.Contains("<p>First paragraph</p>", html);
            // The XML entity reads as a plain ampersand, so the page must encode it again.
            Assert.Contains("<p>Second &amp; last</p>", html);

            string broken = Path.Combine(target, "Broken.docx");
            File.WriteAllText(broken, "not a document");
            // A file that is not a zip package gives an empty list rather than an exception.
            Assert.Empty(Converter.ToHTML(broken, target));
        }

        [Fact]
        public void ExcelWorkbookBecomesOnePagePerSheet()
        {
            const string x = "xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"";
            // workbook.xml lists Prices (rId1) before Stock (rId2), but rId1 points at sheet2.xml
            // and rId2 at sheet1.xml, so the page order must follow workbook.xml and not the part
            // names. Both the relative target and the one with a leading slash must resolve to
            // xl/worksheets.
            string source = Package("Stock.xlsx",
                ("xl/workbook.xml", "<workbook " + x + " " + R + "><sheets><sheet name=\"Prices\" r:id=\"rId1\"/>"
                    + "<sheet name=\"Stock\" r:id=\"rId2\"/></sheets></workbook>"),
                ("xl/_rels/workbook.xml.rels", "<Relationships " + Relationships + ">"
                    + "<Relationship Id=\"rId1\" Target=\"worksheets/sheet2.xml\"/>"
                    + "<Relationship Id=\"rId2\" Target=\"/xl/worksheets/sheet1.xml\"/></Relationships>"),
                ("xl/sharedStrings.xml", "<sst " + x + "><si><t>Apple</t></si><si><t>Pear</t></si></sst>"),
                ("xl/worksheets/sheet2.xml", "<worksheet " + x + "><sheetData><row r=\"1\">"
                    + "<c r=\"A1\" t=\"s\"><v>0</v></c><c r=\"C1\"><v>1.5</v></c></row></sheetData></worksheet>"),
                ("xl/worksheets/sheet1.xml", "<worksheet " + x + "><sheetData><row r=\"1\"><c r=\"A1\" t=\"s\"><v>1</v></c>"
                    + "<c r=\"B1\" t=\"inlineStr\"><is><t>Crate</t></is></c><c r=\"C1\"><v>42</v></c></row></sheetData></worksheet>"));

            List<UploadedFileInfo> pages = Converter.ToHTML(source, target);

            // Each sheet becomes its own entry named file/sheet, while its page is named after the
            // sheet alone.
            Assert.Equal(new[] { "Stock.xlsx/Prices", "Stock.xlsx/Stock" }, pages.ConvertAll(p => p.FileName));
            Assert.Equal(new[] { Path.Combine(target, "Prices.htm"), Path.Combine(target, "Stock.htm") }, pages.ConvertAll(p => p.WebPath));
            string prices = File.ReadAllText(pages[0].WebPath);
            string stock = File.ReadAllText(pages[1].WebPath);
            // Shared index 0 is Apple. C1 follows A1 with no B1: C gives column 3, so one empty
            // cell is padded in before 1.5.
            Assert.Contains("<tr><td>Apple</td><td></td><td>1.5</td></tr>", prices);
            // Pear is in the shared strings but only Stock uses it, so these checks show that each
            // page holds only its own sheet.
            Assert.DoesNotContain("Pear", prices);
            Assert.Contains("<tr><td>Pear</td><td>Crate</td><td>42</td></tr>", stock);
            Assert.DoesNotContain("Apple", stock);
        }

        [Fact]
        public void PowerPointPresentationBecomesOnePageInSlideOrder()
        {
            const string ns = "xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\" "
                + "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"";
            // slide10 is zipped before slide2, and ordinal string order would also put slide10
            // first, so only numeric slide order puts Opening first.
            string source = Package("Talk.pptx",
                ("ppt/presentation.xml", "<p:presentation " + ns + "/>"),
                ("ppt/slides/slide10.xml", "<p:sld " + ns + "><a:p><a:r><a:t>Closing</a:t></a:r></a:p></p:sld>"),
                ("ppt/slides/slide2.xml", "<p:sld " + ns + "><a:p><a:r><a:t>Opening</a:t></a:r></a:p></p:sld>"));

            string html = SinglePage(source);
            // Passes only if both paragraphs are present and Opening comes first; a missing
            // Closing makes the upper bound -2.
            Assert.InRange(html.IndexOf("<p>Opening</p>"), 0, html.IndexOf("<p>Closing</p>") - 1);
        }

        [Fact]
        public void VisioDrawingBecomesOnePageTitledWithItsName()
        {
            const string v = "xmlns=\"http://schemas.microsoft.com/office/visio/2012/main\"";
            string source = Package("Plan.vsdx",
                ("visio/pages/pages.xml", "<Pages " + v + " " + R + "><Page Name=\"Floor\"><Rel r:id=\"rId1\"/></Page>"
                    + "<Page Name=\"Wiring\"><Rel r:id=\"rId2\"/></Page></Pages>"),
                ("visio/pages/_rels/pages.xml.rels", "<Relationships " + Relationships + ">"
                    + "<Relationship Id=\"rId1\" Target=\"page1.xml\"/><Relationship Id=\"rId2\" Target=\"page2.xml\"/></Relationships>"),
                ("visio/pages/page1.xml", "<PageContents " + v + "><Shapes><Shape><Text>Desk</Text></Shape></Shapes></PageContents>"),
                ("visio/pages/page2.xml", "<PageContents " + v + "><Shapes><Shape><Text>Socket</Text></Shape></Shapes></PageContents>"));

            string html = SinglePage(source);
            // The title is the file name, not a page name, and each page's name heads its shape
            // text.
            Assert.Contains("<title>Plan.vsdx</title>", html);
            Assert.Contains("<h2>Floor</h2>\n<p>Desk</p>", html);
            Assert.Contains("<h2>Wiring</h2>\n<p>Socket</p>", html);
        }

        [Fact]
        public void ToHTMLRefusesWhatItCannotConvert()
        {
            // Assert.Throws requires exactly System.Exception, not a subclass, and the whole
            // message must match.
            void Refused(string source, string directory, string message)
            {
                Assert.Equal(message, Assert.Throws<Exception>(() => Converter.ToHTML(source, directory)).Message);
            }

            string notes = Path.Combine(target, "notes.txt");
            File.WriteAllText(notes, "plain text");
            string missingFile = Path.Combine(target, "missing.docx");
            string missingFolder = Path.Combine(target, "missing");

            // Each case leaves only one check failing: an empty name, an existing file with an
            // empty or missing folder, and finally both valid so that only the .txt extension is
            // refused.
            Refused("", target, "FileName cannot be null or empty");
            Refused(notes, "", "TargetDirectory cannot be null or empty");
            Refused(missingFile, target, missingFile + " does not exist or cannot be reached");
            Refused(notes, missingFolder, missingFolder + " does not exist or cannot be reached");
            Refused(notes, target, ".txt files are not supported");
        }
    }
}
