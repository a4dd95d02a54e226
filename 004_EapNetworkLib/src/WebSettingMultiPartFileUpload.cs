using System.Net;

namespace EapNetworkLib
{
    /// <summary>
    /// Setting that uploads text as a file in a multipart form posted straight to Url; the file name stands as the
    /// setting's field and the content as its value, so the setting is cached and validated like any web setting.
    /// </summary>
    public class WebSettingMultiPartFileUpload : WebSetting
    {
        public WebSettingMultiPartFileUpload(string url, string content, string contentType, string fileName, Cookie cookieValue = null)
            : base(url, fileName, content, cookieValue)
        {
            ContentType = contentType;
            FileName = fileName;
            IsMultiPart = true;
        }

        /// <summary>
        /// The form part's name.
        /// </summary>
        public string Name { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// The file's text, sent as UTF-8.
        /// </summary>
        public string Content { get { return Value; } set { Value = value; } }

        /// <summary>
        /// The file part's content type.
        /// </summary>
        public string ContentType { get; set; }
    }
}
