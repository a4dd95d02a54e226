using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace IXVEVO.Ralvidor.Common.Api.Proxy.Firmware
{
    /// <summary>
    /// Wraps a firmware bundle in a PJL upgrade job, so that it can be sent to a printer as it is: the job starts
    /// with the universal exit language and a header naming version and date, then "@PJL UPGRADE SIZE=n", the bundle, and
    /// the universal exit language again.
    /// </summary>
    public static class PJLWrapper
    {
        /// <summary>
        /// The PJL universal exit language (UEL), which starts and ends a PJL job.
        /// </summary>
        public const string UniversalExitLanguage = "\u001B%-12345X";

        /// <summary>
        /// Writes the wrapped job beside the bundle (its name with ".pjl" added) and returns the new file's name.
        /// </summary>
        public static string CreatePJLWrapper(string fileName, FirmwareImageInfo info)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("A file name is needed.", nameof(fileName));
            }

            string wrappedFileName = fileName + ".pjl";
            long size = new FileInfo(fileName).Length;
            var header = new StringBuilder();
            header.Append(UniversalExitLanguage).Append("@PJL\r\n");
            if (!string.IsNullOrEmpty(info?.Version))
            {
                header.Append("@PJL COMMENT VERSION=").Append(info.Version).Append("\r\n");
            }

            if (info != null && info.DateCode != default(DateTime))
            {
                header.Append("@PJL COMMENT DATECODE=").Append(info.DateCode.ToString("yyyyMMdd", CultureInfo.InvariantCulture)).Append("\r\n");
            }

            header.Append("@PJL UPGRADE SIZE=").Append(size.ToString(CultureInfo.InvariantCulture)).Append("\r\n");

            using (var output = File.Create(wrappedFileName))
            using (var input = File.OpenRead(fileName))
            {
                byte[] bytes = Encoding.ASCII.GetBytes(header.ToString());
                output.Write(bytes, 0, bytes.Length);
                input.CopyTo(output);
                bytes = Encoding.ASCII.GetBytes(UniversalExitLanguage);
                output.Write(bytes, 0, bytes.Length);
            }

            return wrappedFileName;
        }
    }
}
