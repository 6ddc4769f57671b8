using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Visio;
using Microsoft.Office.Interop.Visio.SaveAsWeb;
using Microsoft.Office.Interop.PowerPoint;
using Word = Microsoft.Office.Interop.Word;
using System.IO;

namespace OfficeHTMLConverter
{
    /// <summary>
    /// Every conversion starts its own office application instance and quits it before returning,
    /// so no instance is shared between calls.
    /// </summary>
    public class Converter
    {
        /// <summary>
        /// These are boxed once so they can be passed by reference to the interop methods, which
        /// take object parameters by ref.
        /// </summary>
        public static object refTrue = true;
        public static object refFalse = false;
        public static object refMissing = System.Type.Missing;

        /// <summary>
        /// Takes Word, Excel, PowerPoint and Visio files and converts them to HTML
        /// </summary>
        /// <param name="sourceFilePath">This file would be converted to the HTML format</param>
        /// <param name="targetDirectory">After converting output the results to this folder</param>
        /// <returns>A list of the Excel sheeds or Visio pages created in the targetDirectory</returns>
        public static List<UploadedFileInfo> ToHTML(string sourceFilePath, string targetDirectory)
        {
            List<UploadedFileInfo> newFileList = new List<UploadedFileInfo>();

            if (string.IsNullOrEmpty(sourceFilePath))
                throw new Exception("FileName cannot be null or empty");
            if (string.IsNullOrEmpty(targetDirectory))
                throw new Exception("TargetDirectory cannot be null or empty");

            if (!File.Exists(sourceFilePath))
                throw new Exception(sourceFilePath + " does not exist or cannot be reached");
            if (!Directory.Exists(targetDirectory))
                throw new Exception(targetDirectory + " does not exist or cannot be reached");

            FileInfo fileInfo = new FileInfo(sourceFilePath);

            // Extension is lower-cased, so ".DOCX" and ".docx" go the same way; a file with no
            // extension reaches the default branch.
            switch (fileInfo.Extension.ToLower())
            {
                case ".doc":
                case ".docx":
                    // Each branch returns an empty list rather than throwing when the office
                    // application raises a COMException, so an empty result means the file could
                    // not be converted.
                    newFileList = WordToHTML(sourceFilePath, targetDirectory);
                    break;
                case ".xls":
                case ".xlsx":
                    newFileList = ExcelToHTML(sourceFilePath, targetDirectory);
                    break;
                case ".ppt":
                case ".pptx":
                    newFileList = PowerPointToHTML(sourceFilePath, targetDirectory);
                    break;
                case ".vsd":
                case ".vsdx":
                    newFileList = VisioToHTML(sourceFilePath, targetDirectory);
                    break;
                default:
                    throw new Exception(fileInfo.Extension.ToLower() + " files are not supported");
            }
            return newFileList;
        }

        /// <summary>
        /// Only .doc and .docx files can be converted to html
        /// </summary>
        /// <param name="refSourceFileName">This should be a .doc or .docx file</param>
        /// <param name="refTargetDirectory">The output webpage should be placed in this directory</param>
        /// <returns>List of UploadedFileInfo objects</returns>
        public static List<UploadedFileInfo> WordToHTML(object refSourceFileName, object refTargetDirectory)
        {
            List<UploadedFileInfo> newFileList = new List<UploadedFileInfo>();

            //use late binding to create a new Microsoft Word Application object
            Word._Application appWord = new Word.Application();
            Word.Documents documentLibrary = appWord.Documents;

            try
            {
                //we dont need the full path they can be relative, not to mention fullpath gets stored in the database 
                //and it would have exposes the whole directory structure
                string relativeFileName = Path.GetFileName(refSourceFileName.ToString());

                //open the document
                Word.Document activeDocument = documentLibrary.OpenNoRepairDialog(
                    ref refSourceFileName, //FiyleName
                    ref refTrue, //ConfirmConversions
                    ref refFalse, //ReadOnly
                    ref refFalse, //AddToRecentFile
                    ref refMissing, //PasswordDocument
                    ref refMissing, //PasswordTemplate
                    ref refMissing, //Revert
                    ref refMissing, //WritePasswordDocument
                    ref refMissing, //WritePasswordTemplate
                    ref refMissing, //Format
                    ref refMissing, //Encoding
                    ref refTrue, //Visible
                    ref refFalse, //OpenAndRepair
                    ref refMissing, //DocumentDirection
                    ref refMissing, //NoEncodingDialog
                    ref refMissing); //XMLTransfort

                // The opening call is expected to throw a COMException on an unreadable file,
                // which the catch below turns into an empty list.
                if (activeDocument == null)
                    throw new Exception("Could not read " + refSourceFileName);

                //Do not chow the application
                appWord.Visible = false;
                //Do not show the coresion prompt
                appWord.DisplayAlerts = Microsoft.Office.Interop.Word.WdAlertLevel.wdAlertsNone;

                object fileFormat = Word.WdSaveFormat.wdFormatHTML;

                appWord.Options.SavePropertiesPrompt = false;
                appWord.Options.SaveNormalPrompt = false;

                // The extension is appended, not replaced, so "report.docx" becomes
                // "report.docx.htm" and a .doc and a .docx of the same name do not overwrite each
                // other.
                object refSaveAsFileName = Path.Combine(refTargetDirectory.ToString(), relativeFileName + ".htm");

                //Note: HTML files need the target fileExtension be xxxx.htm
                //      rather than xxxx.html so we do not use the Path.ChangeExtension
                appWord.ActiveDocument.SaveAs(ref refSaveAsFileName,
                    ref fileFormat, ref refMissing, ref refMissing,
                    ref refMissing, ref refMissing, ref refMissing,
                    ref refMissing, ref refMissing, ref refMissing,
                    ref refMissing, ref refMissing, ref refMissing,
                    ref refMissing, ref refMissing, ref refMissing);

                // Word produces a single page, so the list holds at most one entry.
                newFileList.Add(new UploadedFileInfo(relativeFileName, refSaveAsFileName.ToString()));
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                //Word could not read the file
            }
            finally
            {
                // Quit runs on success and on failure so no Word process is left running; the
                // missing save argument leaves the choice to Word, whose alerts were turned off
                // above only if the open succeeded.
                appWord.Quit(ref refMissing, ref refMissing, ref refMissing);
                //relese the com object
                appWord = null;
            }

            return newFileList;
        }

        /// <summary>
        /// Only *.xls and *.xlsx files can be converted to html
        /// </summary>
        /// <param name="refSourceFileName">This should be a *.xls or *.xlsx file</param>
        /// <param name="refTargetDirectory">The output webpage should be placed in this directory</param>
        /// <returns>List of UploadedFileInfo objects</returns>
        public static List<UploadedFileInfo> ExcelToHTML(string refSourceFileName, string refTargetDirectory)
        {
            List<UploadedFileInfo> newFileList = new List<UploadedFileInfo>();
            //use late binding to create a new instance of the Excel Application object
            Microsoft.Office.Interop.Excel._Application appExcel =
                new Microsoft.Office.Interop.Excel.Application();

            Workbook book = null;

            // Alerts are turned off before opening so Excel shows no prompts while the file is
            // read and saved.
            appExcel.Visible = false;
            appExcel.DisplayAlerts = false;

            try
            {
                //open the file
                book = appExcel.Workbooks.Open(
                    refSourceFileName, refMissing, refTrue, refMissing, refMissing,
                    refMissing, refMissing, refMissing, refMissing, refMissing, refMissing,
                    refMissing, refMissing, refMissing, refMissing);

                object fileFormat = Microsoft.Office.Interop.Excel.XlFileFormat.xlHtml;

                //Microsoft does not enforce compliance with interface contracts
                //http://msdn.microsoft.com/en-us/library/ms973872.aspx
                //Note: Do not use a foreach loop to iterate through a Worksheets collection 
                //because a single-step event is fired each time the loop accesses an item.
                //This fires an event each time an Excel object, method, or property is 
                //referenced in code.
                //http://office.microsoft.com/en-us/excel-help/HA010342828.aspx
                System.Collections.IEnumerator excelsheets = appExcel.ActiveWorkbook.Worksheets.GetEnumerator();
                string targetFile = null;

                //we dont need the full path they can be relative, not to mention fullpath gets stored in the database 
                //and it would have exposes the whole directory structure
                string relativeFileName = Path.GetFileName(refSourceFileName);

                //loop through the excel sheets
                while (excelsheets.MoveNext())
                {
                    //http://msdn2.microsoft.com/en-us/library/ms262200.aspx
                    Worksheet workSheet = (Worksheet)excelsheets.Current;
                    
                    //http://support.microsoft.com/kb/320369
                    //save the sheet as HTML
                    targetFile = Path.Combine(refTargetDirectory, workSheet.Name + ".htm");

                    // After this SaveAs the workbook takes on the new name and format, which the
                    // next sheet's SaveAs continues from.
                    workSheet.SaveAs(targetFile, fileFormat);

                    //WebPath does not combine the virtual directory with the new Excel File url, 
                    //because we do not know if the webapplication is configured to use virtual
                    //directoyr, if so, then the upoaded excel file name is a virtual directory, 
                    //not the physical directory
                    newFileList.Add(new UploadedFileInfo(relativeFileName + "/" + workSheet.Name, targetFile));
                }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                //Excel could not read the file
            }
            finally
            {
                // Quit the workbook and Excel application.
                appExcel.Application.Quit();
                // Quit is called twice on the same application, once through its Application
                // property and once directly.
                appExcel.Quit();

                //note: do not override garbage collector
                //note: COM maintians a ref count for every instance created
                // Release (destroy) the workbook and the Excel application.
                appExcel = null;
            }
            return newFileList;
        }

        /// <summary>
        /// Only *.ppt and *.pptx files can be converted to html
        /// </summary>
        /// <param name="refSourceFileName">This should be a *.ppt or *.pptx file</param>
        /// <param name="refTargetDirectory">The output webpage should be placed in this directory</param>
        /// <returns>List of UploadedFileInfo objects</returns>
        public static List<UploadedFileInfo> PowerPointToHTML(string refSourceFileName, string refTargetDirectory)
        {
            List<UploadedFileInfo> newFileList = new List<UploadedFileInfo>();

            Microsoft.Office.Interop.PowerPoint.Application appPowerPoint =
                     new Microsoft.Office.Interop.PowerPoint.Application();

            Presentation Powerpointdoc = null;
            try
            {
                //we dont need the full path they can be relative, not to mention fullpath gets stored in the database 
                //and it would have exposes the whole directory structure
                string relativeFileName = Path.GetFileName(refSourceFileName);

                // As with Word, ".htm" is appended to the full file name, giving for example
                // "slides.pptx.htm".
                string refTargetFileName = Path.Combine(refTargetDirectory, relativeFileName + ".htm");


                appPowerPoint.DisplayAlerts = PpAlertLevel.ppAlertsNone;

                // The three false flags open the presentation without read-only mode, without an
                // untitled copy and without a window.
                Powerpointdoc = appPowerPoint.Presentations.Open(refSourceFileName, MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoFalse);

                // This produces the page for the whole presentation as one entry.
                Powerpointdoc.SaveAs(refTargetFileName, PpSaveAsFileType.ppSaveAsHTML, MsoTriState.msoCTrue);

                //Note: HTML files need the target fileExtension be xxxx.htm
                //      rather than xxxx.html so we do not use the Path.ChangeExtension

                newFileList.Add(new UploadedFileInfo(relativeFileName, refTargetFileName));
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                //PowerPoint could not read the file
            }
            finally
            {
                // The presentation is null when opening failed, so it is closed only if it was
                // opened.
                if (Powerpointdoc != null)
                    Powerpointdoc.Close();
                appPowerPoint.Quit();
                Powerpointdoc = null;
                appPowerPoint = null;
            }
            return newFileList;
        }

        /// <summary>
        /// Only *.vsd and *.vsdx files can be converted to html
        /// </summary>
        /// <param name="refSourceFileName">This should be a  *.vsd or *.vsdx file</param>
        /// <param name="refTargetDirectory">The output webpage should be placed in this directory</param>
        /// <returns>List of UploadedFileInfo objects</returns>
        public static List<UploadedFileInfo> VisioToHTML(string refSourceFileName, string refTargetDirectory)
        {
            List<UploadedFileInfo> newFileList = new List<UploadedFileInfo>();

            // The invisible application runs Visio with no window, so no Visible switch is set
            // here.
            IVInvisibleApp invApp = new Microsoft.Office.Interop.Visio.InvisibleApp();

            //Visio provides an object to save Visio files as webpages
            VisSaveAsWeb saveAsWeb = (VisSaveAsWeb)invApp.Application.SaveAsWebObject;

            try
            {
                //we dont need the full path they can be relative, not to mention fullpath gets stored in the database 
                //and it would have exposes the whole directory structure
                string relativeFileName = Path.GetFileName(refSourceFileName);

                string targetFile = Path.Combine(refTargetDirectory, relativeFileName + ".htm");

                // The drawing is opened read-only and attached to the web saver, which writes the
                // pages from it.
                saveAsWeb.AttachToVisioDoc(invApp.Documents.OpenEx(refSourceFileName, (short)VisOpenSaveArgs.visOpenRO));
                

                //Visio saves each visio page as a webpage.
                // * The first page can be access by default.aspx in the visSaveExtendedFile
                // * The second page can be access by visOpen001.aspx in the visSaveExtendedFile
                // * The third page can be access by visOpen002.aspx in the visSaveExtendedFile 
                //
                VisWebPageSettings webPageSettings = (VisWebPageSettings)saveAsWeb.WebPageSettings;

                // The pages are written under the full target path; the title shown in the browser
                // is the file name only, so it does not expose the directory structure.
                webPageSettings.TargetPath = targetFile;
                webPageSettings.PageTitle = relativeFileName;
                webPageSettings.DispScreenRes = Microsoft.Office.Interop.Visio.SaveAsWeb.VISWEB_DISP_RES.res768x1024;
                // Quiet and silent modes keep Visio from showing progress or prompts during the
                // save, and OpenBrowser 0 keeps it from launching a browser afterwards.
                webPageSettings.QuietMode = 1;
                webPageSettings.SilentMode = 1;
                webPageSettings.NavBar = 1;
                webPageSettings.PanAndZoom = 1;
                webPageSettings.Search = 1;
                webPageSettings.OpenBrowser = 0;
                webPageSettings.PropControl = 0;

                // One entry is returned for the whole drawing even though Visio writes a page per
                // drawing page alongside it.
                saveAsWeb.CreatePages();

                newFileList.Add(new UploadedFileInfo(relativeFileName, targetFile));
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                //Visio could not read the file
            }
            finally
            {
                invApp.Quit();
                invApp = null;
            }
            return newFileList;
        }
    }
}
