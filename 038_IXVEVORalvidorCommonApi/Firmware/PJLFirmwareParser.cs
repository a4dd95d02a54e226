using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace IXVEVO.Ralvidor.Common.Api.Proxy.Firmware
{
    /// <summary>
    /// Reads what a firmware image says about itself in its PJL header: the "@PJL" lines at its start, before the
    /// image data. KEY=VALUE pairs of those lines are read: VERSION, DATECODE (yyyyMMdd), and SIZE of the UPGRADE command.
    /// </summary>
    public static class PJLFirmwareParser
    {
        private const int MaxHeaderLines = 64;
        private const int MaxLineLength = 1024;

        /// <summary>
        /// Reads the image info from the header of the image in the stream. False when the stream holds no PJL
        /// header or the header names no version.
        /// </summary>
        /// <exception cref="ArgumentNullException">The stream is null.</exception>
        public static bool TryParseImage(Stream stream, out FirmwareImageInfo info)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            info = null;
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int lines = 0;
            string line;
            while (lines++ < MaxHeaderLines && (line = ReadLine(stream)) != null)
            {
                if (line.StartsWith(PJLWrapper.UniversalExitLanguage, StringComparison.Ordinal))
                {
                    line = line.Substring(PJLWrapper.UniversalExitLanguage.Length);
                }

                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                if (!line.StartsWith("@PJL", StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }

                foreach (Match pair in Regex.Matches(line, @"(\w+)\s*=\s*(""[^""]*""|\S+)"))
                {
                    values[pair.Groups[1].Value] = pair.Groups[2].Value.Trim('"');
                }

                if (line.IndexOf(" UPGRADE", StringComparison.OrdinalIgnoreCase) >= 0 || line.IndexOf(" ENTER ", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    break;
                }
            }

            if (!values.TryGetValue("VERSION", out string version) || string.IsNullOrWhiteSpace(version))
            {
                return false;
            }

            DateTime dateCode;
            values.TryGetValue("DATECODE", out string date);
            DateTime.TryParseExact(date ?? string.Empty, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateCode);
            values.TryGetValue("SIZE", out string size);
            info = new FirmwareImageInfo(FirmwareType.Software, null, version, dateCode, null, size);
            return true;
        }

        private static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (bytes.Count >= MaxLineLength)
                {
                    return null;
                }

                bytes.Add((byte)b);
            }

            if (b < 0 && bytes.Count == 0)
            {
                return null;
            }

            return Encoding.ASCII.GetString(bytes.ToArray()).TrimEnd('\r');
        }
    }
}
