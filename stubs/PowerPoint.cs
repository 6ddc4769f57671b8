// Stand-in for PowerPoint's automation API: opens a .pptx, its slides (ppt/slides/slideN.xml) in
// numeric order, and saves it as one HTML page holding each slide's paragraphs.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSaveAsFileType
    {
        ppSaveAsHTML = 12
    }

    public enum PpAlertLevel
    {
        ppAlertsNone = 1
    }

    public class Application
    {
        public Presentations Presentations { get; } = new Presentations();
        public PpAlertLevel DisplayAlerts { get; set; }

        /// <summary>
        /// Empty here, whereas PowerPoint's Quit ends the application.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Presentations
    {
        /// <summary>
        /// ReadOnly, Untitled and WithWindow are ignored here, while PowerPoint honours them.
        /// </summary>
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main";
            return new Presentation(Path.GetFileName(FileName), Package.Read(FileName, zip =>
            {
                Package.Part(zip, "ppt/presentation.xml");
                return zip.Entries.Select(e => Regex.Match(e.FullName, @"^ppt/slides/slide(\d+)\.xml$")).Where(m => m.Success)
                    .OrderBy(m => int.Parse(m.Groups[1].Value))
                    .Select(m => Package.Part(zip, m.Value).Descendants(a + "p").Select(p => Package.Text(p, a + "t")).ToList())
                    .ToList();
            }));
        }
    }

    public class Presentation
    {
        private readonly string name;
        private readonly List<List<string>> slides;

        internal Presentation(string name, List<List<string>> slides)
        {
            this.name = name;
            this.slides = slides;
        }

        public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts)
        {
            if (FileFormat != PpSaveAsFileType.ppSaveAsHTML)
                throw new COMException("The stand-in saves only as HTML");
            Package.WritePage(FileName, name, string.Concat(slides.Select(slide => "<section>\n" + Package.Paragraphs(slide) + "</section>\n")));
        }

        /// <summary>
        /// Empty here, whereas PowerPoint's Close closes the presentation.
        /// </summary>
        public void Close()
        {
        }
    }
}
