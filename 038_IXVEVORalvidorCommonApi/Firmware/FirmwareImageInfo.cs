using System;

namespace IXVEVO.Ralvidor.Common.Api.Proxy.Firmware
{
    /// <summary>
    /// A firmware image: its kind, file, version, date and where it comes from.
    /// </summary>
    public class FirmwareImageInfo
    {
        public FirmwareType FirmwareType { get; set; }
        public string ImageFileName { get; set; }
        public string Version { get; set; }
        public DateTime DateCode { get; set; }
        public string SourceUrl { get; set; }
        public string Size { get; set; }

        /// <summary>
        /// Initializes an empty instance.
        /// </summary>
        public FirmwareImageInfo()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareImageInfo"/> class.
        /// </summary>
        public FirmwareImageInfo(FirmwareType firmwareType, string imageFileName, string version, DateTime dateCode, string sourceUrl, string size)
        {
            this.FirmwareType = firmwareType;
            this.ImageFileName = imageFileName;
            this.Version = version;
            this.DateCode = dateCode;
            this.SourceUrl = sourceUrl;
            this.Size = size;
        }
    }
}
