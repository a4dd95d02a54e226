/*
 * Describes what to send to a web endpoint: the URL, the form field, the submit control, the
 * scheme and port, redirect and keep-alive flags, and an optional cookie. Defaults are HTTPS on
 * port 443, with the field treated as a form tag. WebSettingStream adds a byte payload and its
 * content type, and always marks the request as multipart. WebSettingChain holds child settings
 * and pushes its device credentials down to them. It keeps children that share a URL next to each
 * other, so callers can take them one URL group at a time.
 */
using EapNetworkLib.Html;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace EapNetworkLib
{

    public class WebSetting : Setting
    {
        const int DefaultPort = 443;
        string url;
        string field;
        string submit;
        string scheme;
        int port = DefaultPort;

        /// <summary>
        /// The other constructors all chain back to this one, so every instance starts with these
        /// defaults before the URL, field, value or submit are assigned.
        /// </summary>
        public WebSetting(Cookie cookieValue = null)
        {
            scheme = Uri.UriSchemeHttps;
            IsTagFormField = true;
            ReturnSelectOptionsList = false;
            HttpCookie = cookieValue;
            AllowAutoRedirect = true;

        }

        public WebSetting(string url, string field, Cookie cookieValue = null)
            : this(cookieValue)
        {
            Url = url;
            Field = field;
        }

        public WebSetting(string url, string field, string value, Cookie cookieValue = null)
            : this(url, field, cookieValue)
        {
            Value = value;
        }

        public WebSetting(string url, string field, string submit, string value, Cookie cookieValue = null)
            : this(url, field, value, cookieValue)
        {
            Submit = submit;
        }

        public bool AllowAutoRedirect { get; set; }

        public Cookie HttpCookie { get; set; }

        public bool IsMultiPart { get; set; }

        /// <summary>
        /// Joins URL and field with a dot, e.g. url "login" and field "user" give "login.user"; two
        /// settings with the same URL and field get the same Id.
        /// </summary>
        public string Id { get { return string.Format("{0}.{1}", url, field); } }

        public int Port { get { return port; } set { port = value; } }

        bool keepAlive;

       public bool IgnoreMissingFields { get { return ignoreMissingFields; } set { ignoreMissingFields = value; } }
        bool ignoreMissingFields;

        public string Scheme { get { return scheme; } set { scheme = value; } }

        public string Url { get { return url; } set { url = value; } }

        public string Field { get { return field; } set { field = value; } }

        public bool IsTagFormField { get; set; }

        public bool ReturnSelectOptionsList { get; set; }

        public string Submit { get { return submit; } set { submit = value; } }

        public bool KeepAlive { get { return keepAlive; } set { keepAlive = value; } }
    }

    public class WebSettingStream : WebSetting
    {
        byte[] content;
        string contentType;

        public WebSettingStream(string url, string field, byte[] content, string contentType, string submit, Cookie cookieValue = null)
            : base(url, field, cookieValue)
        {
            ContentType = contentType;
            Content = content;
            Submit = submit;
            IsMultiPart = true;
        }

        public byte[] Content { get { return content; } set { content = value; } }

        public string ContentType { get { return contentType; } set { contentType = value; } }
    }

    public class WebSettingChain : WebSetting
    {
        List<WebSetting> settings;

        public WebSettingChain(string url, string field, Cookie cookieValue = null)
            : base(url, field, cookieValue)
        {
            settings = new List<WebSetting>();
        }

        /// <summary>
        /// The four strings bind to the base constructor's url, field, submit, value order, and no
        /// cookie is passed.
        /// </summary>
        public WebSettingChain(string url, string field, string submit, string value)
            : base(url, field, submit, value)
        {
            settings = new List<WebSetting>();
        }

        /// <summary>
        /// The setter stores the value and copies it to every child already added; children added
        /// later get it through Add.
        /// </summary>
        public override NetLibDeviceCredentials DeviceCredentials
        {
            get { return credentials; }
            set
            {
                credentials = value;
                foreach (WebSetting setting in settings)
                {
                    setting.DeviceCredentials = value;
                }
            }
        }

        /// <summary>
        /// The chain's current credentials overwrite whatever the incoming setting carried.
        /// </summary>
        public void Add(WebSetting setting)
        {
            setting.DeviceCredentials = DeviceCredentials;

            // Matches on exact, case-sensitive URL equality; two null URLs also count as a match.
            WebSetting found = settings.Find((entry) => { return string.Equals(entry.Url, setting.Url); });

            if (found != null)
            {
                // Inserting before the first entry with the same URL keeps such entries adjacent,
                // e.g. [A1, B1] plus A2 becomes [A2, A1, B1].
                settings.Insert(settings.IndexOf(found), setting);
            }
            else
            {
                settings.Add(setting);
            }
        }

        public IEnumerable<IGrouping<string, WebSetting>> SettingsChain
        {
            // Groups appear in order of each URL's first appearance in the list, and within a
            // group the list order is kept.
            get { return settings.GroupBy(setting => setting.Url); }
        }

        public void Clear()
        {
            settings.Clear();
        }

        /// <summary>
        /// Writes a header with the chain's own URL, field, submit and value, then one line per
        /// child with only its URL and field.
        /// </summary>
        public void Write(TextWriter writer)
        {
            writer.WriteLine("  WebSettingChain: ({0},{1},{2},{3})", Url, Field, Submit, Value);

            foreach (WebSetting setting in settings)
            {
                writer.WriteLine("  {0},{1}", setting.Url, setting.Field);
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter writer = new StringWriter(sb))
            {
                Write(writer);
            }

            return sb.ToString();
        }
    }
}
