// Stand-in helper shared by the Office application stand-ins: reads the XML parts of an Office
// Open XML package (a zip file) and writes the plain HTML pages they save.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Office.Core
{
    internal static class Package
    {
        internal static readonly XNamespace Relationships = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        /// <summary>
        /// Reads the package at path; a file that is not a package, or lacks a part the reader
        /// needs, raises a COMException as the Office application does. The older binary formats
        /// (.doc, .xls, .ppt, .vsd) are not zip files, so they are refused the same way.
        /// </summary>
        internal static T Read<T>(string path, Func<ZipArchive, T> read)
        {
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(path))
                    return read(zip);
            }
            catch (Exception e) when (!(e is COMException))
            {
                throw new COMException(path + " cannot be read: " + e.Message, e);
            }
        }

        internal static XDocument Part(ZipArchive zip, string name)
        {
            ZipArchiveEntry entry = zip.GetEntry(name);
            if (entry == null)
                throw new COMException("The part " + name + " is missing");
            using (Stream stream = entry.Open())
                return XDocument.Load(stream);
        }

        /// <summary>
        /// The name of the part that the relationship id of part points to.
        /// </summary>
        internal static string Target(ZipArchive zip, string part, string id)
        {
            int slash = part.LastIndexOf('/') + 1;
            XElement relationship = Part(zip, part.Substring(0, slash) + "_rels/" + part.Substring(slash) + ".rels")
                .Root.Elements().FirstOrDefault(e => (string)e.Attribute("Id") == id);
            if (relationship == null)
                throw new COMException("The relationship " + id + " of " + part + " is missing");
            return Uri.UnescapeDataString(new Uri(new Uri("http://package/" + part), (string)relationship.Attribute("Target")).AbsolutePath.Substring(1));
        }

        /// <summary>
        /// The text of a paragraph: its runs' text elements joined.
        /// </summary>
        internal static string Text(XElement paragraph, XName text)
        {
            return string.Concat(paragraph.Descendants(text).Select(t => t.Value));
        }

        internal static string Paragraphs(IEnumerable<string> paragraphs)
        {
            return string.Concat(paragraphs.Select(p => "<p>" + WebUtility.HtmlEncode(p) + "</p>\n"));
        }

        internal static void WritePage(string path, string title, string body)
        {
            File.WriteAllText(path, "<!DOCTYPE html>\n<html>\n<head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(title)
                + "</title></head>\n<body>\n" + body + "</body>\n</html>\n");
        }
    }
}
