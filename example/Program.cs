using System;
using OfficeHTMLConverter;

namespace Example
{
    /// <summary>
    /// Converts the file named first into HTML pages in the folder named second, and prints one
    /// line per page written: the short name to store and the page's path.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                foreach (UploadedFileInfo file in Converter.ToHTML(args[0], args[1]))
                    Console.WriteLine(file.FileName + "\t" + file.WebPath);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }
    }
}
