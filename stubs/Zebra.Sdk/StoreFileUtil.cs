// Stand-in for the Zebra link-OS SDK's Zebra.Sdk.Printer.StoreFileUtil, which no registry serves: storing, listing
// and deleting files on a printer's drives, and resetting its print server, with ZPL and SGD commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Zebra.Sdk.Comm;

namespace Zebra.Sdk.Printer
{
    /// <summary>
    /// Files are named "d:NAME.EXT" (drive, name, extension); a name without a drive is sent without one, so the
    /// printer's default drive applies.
    /// </summary>
    public class StoreFileUtil
    {
        private readonly Connection connection;

        public StoreFileUtil(Connection connection)
        {
            this.connection = connection;
        }

        /// <summary>Stores the contents of a local file on the printer under the given name.</summary>
        public void StoreFileOnPrinter(string filePath, string fileNameOnPrinter)
        {
            StoreFileOnPrinter(File.ReadAllBytes(filePath), fileNameOnPrinter);
        }

        /// <summary>
        /// Stores the bytes on the printer with ZPL's download-object command
        /// <c>~DYd:NAME,B,EXT,size,,data</c> (B: the data is sent as it is).
        /// </summary>
        public void StoreFileOnPrinter(byte[] fileContents, string fileNameOnPrinter)
        {
            SplitName(fileNameOnPrinter, out string driveAndName, out string extension);
            byte[] header = Encoding.ASCII.GetBytes("~DY" + driveAndName + ",B," + extension + "," + fileContents.Length + ",,");
            var command = new byte[header.Length + fileContents.Length];
            Buffer.BlockCopy(header, 0, command, 0, header.Length);
            Buffer.BlockCopy(fileContents, 0, command, header.Length, fileContents.Length);
            connection.Write(command);
        }

        /// <summary>Deletes the file(s) matching the name with ZPL's object-delete command <c>^ID</c>.</summary>
        public void DeleteFile(string fileNameOnPrinter)
        {
            connection.Write(Encoding.ASCII.GetBytes("^XA^ID" + fileNameOnPrinter + "^FS^XZ"));
        }

        /// <summary>
        /// Lists the printer's files that match the pattern (e.g. "E:*.NRD") through SGD "file.dir". The listing has
        /// one line per file, starting with "*" and followed by the name and its size.
        /// </summary>
        public string[] ListFiles(string pattern)
        {
            string listing = SGD.DO("file.dir", pattern, connection);
            var files = new List<string>();
            foreach (string line in listing.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string entry = line.Trim();
                if (entry.StartsWith("*"))
                {
                    string[] words = entry.Substring(1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length > 0)
                    {
                        files.Add(words[0]);
                    }
                }
            }

            if (files.Count == 0)
            {
                throw new InvalidOperationException("No files found matching " + pattern);
            }

            return files.ToArray();
        }

        /// <summary>Resets the printer's print server with ZPL's <c>~WR</c>, so new network settings take effect.</summary>
        public void ResetNetwork()
        {
            connection.Write(Encoding.ASCII.GetBytes("~WR"));
        }

        private static void SplitName(string fileName, out string driveAndName, out string extension)
        {
            int dot = fileName.LastIndexOf('.');
            driveAndName = dot < 0 ? fileName : fileName.Substring(0, dot);
            extension = dot < 0 ? string.Empty : fileName.Substring(dot + 1);
        }
    }
}
