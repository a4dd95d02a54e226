using System;
using System.Collections.Generic;
using System.Linq;

namespace EapNetworkLib
{
    /// <summary>
    /// Marks a failed check of one or more JSON REST settings and carries the settings involved, so
    /// the caller can report which ones did not verify.
    /// </summary>
    [Serializable]
    public class JsonRestSettingVerifyException : EapSettingVerifyException
    {

        public JsonRestSettingVerifyException(string message, List<Setting> settings)
            : base(message, settings)
        {
        }
    }

    /// <summary>
    /// Describes the getting and setting of a single named parameter for all makes and models that use Json rest to interface.
    /// </summary>
    public class JsonRestSetting : Setting
    {
        /// <summary>
        /// HTTPS on 443 is the starting point for every setting and matches the scheme set in the
        /// constructor; change both together.
        /// </summary>
        private const int DefaultPort = 443;
        private string upath; // UriPath
        private string jpath; // JsonPath
        private int port;
        private string scheme;
        private JsonRestOperationType getOperation;
        private JsonRestOperationType setOperation;
        private bool keepAlive;
        private string getTicket;
        private string setTicket;
        private Dictionary<string, string> selectors; // The hash of selectors to restrict the query
        private Dictionary<string, string> additionalHintValues; // The optional hash of additional hint values to append. The hint name is the key and the hint value is the value.
        private Dictionary<string, string> removeHintValues; // The optional hash of hint values to remove.  The hint tag is the key and the hint value is the value.



        /// <summary>
        /// Selectors and both hint maps start empty rather than null, so Id and callers can read
        /// Count or add entries without a null check.
        /// </summary>
        public JsonRestSetting(string upath, string jpath)
        {
            this.UriPath = upath;
            this.Jpath = jpath;
            selectors = new Dictionary<string, string>();
            scheme = Uri.UriSchemeHttps;
            port = DefaultPort;
            getOperation = JsonRestOperationType.HttpGet;
            setOperation = JsonRestOperationType.HttpPut;
            additionalHintValues = new Dictionary<string, string>();
            removeHintValues = new Dictionary<string, string>();
        }

        public string Id
        {
            get
            {
                // Id joins the URI path with the JSON path in brackets, then appends the get
                // ticket, the set ticket and the selector values when present. For example, path
                // "sys", JSON path "a.b", get ticket "t1" and one selector "x" give
                // "sys.(a.b):t1.x".
                var id = string.Format("{0}.({1})", this.UriPath, this.Jpath);
                if (this.GetTicketId != null)
                    id = string.Format("{0}:{1}", id, this.GetTicketId);

                if (this.SetTicketId != null)
                    id = string.Format("{0}:{1}", id, this.SetTicketId);

                // Selector keys are left out and values are joined in dictionary order, so two
                // settings whose selectors differ only in key names produce the same Id.
                if (this.Selectors.Count > 0)
                    id = string.Format("{0}.{1}", id, string.Join(".", this.Selectors.Values.ToArray()));

                return id;
            }
        }

        public string UriPath
        {
            get { return upath; }
            set { upath = value; }
        }

        public string Jpath
        {
            get { return jpath; }
            set { jpath = value; }
        }

        public string Scheme
        {
            get { return scheme; }
            set { scheme = value; }
        }

        public int Port
        {
            get { return port; }
            set { port = value; }
        }

    
        public JsonRestOperationType GetOperation
        {
            get { return getOperation; }
            set { getOperation = value; }
        }

        public JsonRestOperationType SetOperation
        {
            get { return setOperation; }
            set { setOperation = value; }
        }

        public bool KeepAlive
        {
            get { return keepAlive; }
            set { keepAlive = value; }
        }

        public string GetTicketId
        {
            get { return getTicket; }
            set { getTicket = value; }
        }

        public string SetTicketId
        {
            get { return setTicket; }
            set { setTicket = value; }
        }

        public EapHttpContentType ContentTypeHeader { get; set; }

        /// <summary>
        /// No setter exists, so this dictionary is the one made in the constructor and callers
        /// change it in place.
        /// </summary>
        public Dictionary<string, string> Selectors
        {
            get { return selectors; }
        }

        /// <summary>
        /// The additional Json hint values that are used to provide known options for the Setting.
        /// </summary>
        public Dictionary<string, string> AdditionalHintValues
        {
            get { return additionalHintValues; }
            // Unlike Selectors, both hint maps can be replaced, including with null, which would
            // break callers that expect an empty map.
            set { additionalHintValues = value; }
        }

        /// <summary>
        /// The Json hint values to remove from the Json hint template at the onset of Set.
        /// </summary>
        public Dictionary<string, string> RemoveHintValues
        {
            get { return removeHintValues; }
            set { removeHintValues = value; }
        }

        public string SetResponseJPath { get; set; }

    }
}
