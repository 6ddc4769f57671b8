/*
 * Pairs a display name with the path of a written HTML output; the converter methods create one
 * per converted document or per Excel sheet and return them in a list.
 */
namespace OfficeHTMLConverter
{
    public class UploadedFileInfo
    {

        /// <summary>
        /// Stores both values as given, without checks, so either may be null or empty.
        /// </summary>
        public UploadedFileInfo(string fileName, string webPath)
        {
            this.fileName = fileName;
            this.webPath = webPath;
        }

        private string fileName = null;
        private string webPath = null;

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public string WebPath
        {
            get { return webPath; }
            set { webPath = value; }
        }
    }
}
