// Stand-in for Word's automation API: opens a .docx (word/document.xml) and saves it as an HTML
// page with one paragraph per w:p, holding the text of its w:t runs.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel
    {
        wdAlertsNone = 0
    }

    public enum WdSaveFormat
    {
        wdFormatHTML = 8
    }

    public class Options
    {
        public bool SavePropertiesPrompt { get; set; }
        public bool SaveNormalPrompt { get; set; }
    }

    public class _Application
    {
        public _Application()
        {
            Documents = new Documents(this);
        }

        public Documents Documents { get; }
        public Options Options { get; } = new Options();
        public bool Visible { get; set; }
        public WdAlertLevel DisplayAlerts { get; set; }
        public Document ActiveDocument { get; internal set; }

        /// <summary>
        /// Closes the open document without saving it.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            // Word's Quit ends the application and follows SaveChanges, while this stub ignores
            // all three arguments and only clears ActiveDocument.
            ActiveDocument = null;
        }
    }

    public class Application : _Application
    {
    }

    public class Documents
    {
        private readonly _Application application;

        internal Documents(_Application application)
        {
            this.application = application;
        }

        public Document OpenNoRepairDialog(ref object FileName, ref object ConfirmConversions, ref object ReadOnly,
            ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate, ref object Revert,
            ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format, ref object Encoding,
            ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog,
            ref object XMLTransform)
        {
            // Only FileName is used; the other arguments, such as ReadOnly and PasswordDocument,
            // are ignored here, while Word honours them.
            string path = FileName.ToString();
            XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            List<string> paragraphs = Package.Read(path, zip => Package.Part(zip, "word/document.xml")
                .Descendants(w + "p").Select(p => Package.Text(p, w + "t")).ToList());
            application.ActiveDocument = new Document(System.IO.Path.GetFileName(path), paragraphs);
            return application.ActiveDocument;
        }
    }

    public class Document
    {
        private readonly string name;
        private readonly List<string> paragraphs;

        internal Document(string name, List<string> paragraphs)
        {
            this.name = name;
            this.paragraphs = paragraphs;
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended,
            ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
            ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
            ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            // Any format but wdFormatHTML throws here and the other arguments are ignored, whereas
            // Word saves in its other formats and applies those arguments.
            if (!WdSaveFormat.wdFormatHTML.Equals(FileFormat))
                throw new COMException("The stand-in saves only as HTML");
            Package.WritePage(FileName.ToString(), name, Package.Paragraphs(paragraphs));
        }
    }
}
