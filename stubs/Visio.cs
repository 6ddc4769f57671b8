// Stand-in for Visio's automation API: opens a .vsdx, its pages named in visio/pages/pages.xml
// with the text of their shapes, and saves it as a web page holding each page's name and text.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio.SaveAsWeb;

namespace Microsoft.Office.Interop.Visio
{
    public enum VisOpenSaveArgs
    {
        visOpenRO = 2
    }

    public interface IVInvisibleApp
    {
        IVInvisibleApp Application { get; }
        object SaveAsWebObject { get; }
        Documents Documents { get; }
        void Quit();
    }

    public class InvisibleApp : IVInvisibleApp
    {
        public IVInvisibleApp Application => this;
        public object SaveAsWebObject => new VisSaveAsWeb();
        public Documents Documents { get; } = new Documents();

        /// <summary>
        /// Empty here, whereas Visio's Quit ends the application.
        /// </summary>
        public void Quit()
        {
        }
    }

    public class Documents
    {
        private static readonly XNamespace v = "http://schemas.microsoft.com/office/visio/2012/main";

        /// <summary>
        /// Flags such as visOpenRO are ignored here, whereas Visio applies them when opening.
        /// </summary>
        public Document OpenEx(string FileName, short Flags)
        {
            return new Document(Package.Read(FileName, zip => Package.Part(zip, "visio/pages/pages.xml").Root.Elements(v + "Page")
                .Select(page => new KeyValuePair<string, List<string>>((string)page.Attribute("Name") ?? (string)page.Attribute("NameU"),
                    Package.Part(zip, Package.Target(zip, "visio/pages/pages.xml", (string)page.Element(v + "Rel").Attribute(Package.Relationships + "id")))
                        .Descendants(v + "Text").Select(text => text.Value).ToList()))
                .ToList()));
        }
    }

    public class Document
    {
        internal Document(List<KeyValuePair<string, List<string>>> pages)
        {
            Pages = pages;
        }

        /// <summary>
        /// Each page's name with the text of its shapes.
        /// </summary>
        internal List<KeyValuePair<string, List<string>>> Pages { get; }
    }
}

namespace Microsoft.Office.Interop.Visio.SaveAsWeb
{
    public enum VISWEB_DISP_RES
    {
        res768x1024 = 3
    }

    public class VisWebPageSettings
    {
        public string TargetPath { get; set; }
        public string PageTitle { get; set; }
        public VISWEB_DISP_RES DispScreenRes { get; set; }
        public int QuietMode { get; set; }
        public int SilentMode { get; set; }
        public int NavBar { get; set; }
        public int PanAndZoom { get; set; }
        public int Search { get; set; }
        public int OpenBrowser { get; set; }
        public int PropControl { get; set; }
    }

    public class VisSaveAsWeb
    {
        private Document document;

        public object WebPageSettings { get; } = new VisWebPageSettings();

        public void AttachToVisioDoc(Document document)
        {
            this.document = document;
        }

        public void CreatePages()
        {
            // Only TargetPath and PageTitle are read here; Visio also applies the other settings,
            // such as NavBar and PanAndZoom.
            VisWebPageSettings settings = (VisWebPageSettings)WebPageSettings;
            Package.WritePage(settings.TargetPath, settings.PageTitle, string.Concat(document.Pages.Select(page =>
                "<h2>" + WebUtility.HtmlEncode(page.Key) + "</h2>\n" + Package.Paragraphs(page.Value))));
        }
    }
}
