/*
 * Describes one setting reached over an XML REST endpoint. It holds a URI path and XPath, get and
 * set ticket ids, and transport options such as scheme, port, keep-alive and headers. It also
 * holds the operation types for reads and writes, plus selector and hint dictionaries. The
 * two-argument constructor sets the defaults, and the other constructors chain to it: HTTPS on
 * port 443, GET for reads, POST for writes, empty selector and hint dictionaries and an empty
 * SetResponseXPath. Id combines these values into one key string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EapNetworkLib
{
    public class XmlRestSetting : Setting
    {
        private const int DefaultPort = 443;

        private string upath;
        private string xpath;
        private string getTicket;
        private string setTicket;
        private int port;
        private string scheme;
        private bool keepAlive;
        private XmlRestOperationType getOperation;
        private XmlRestOperationType setOperation;
        private Dictionary<string, string> selectors;
        private Dictionary<string, string> additionalHintValues;

        public XmlRestSetting(string upath, string xpath)
        {
            UriPath = upath;
            Xpath = xpath;
            selectors = new Dictionary<string, string>();
            scheme = Uri.UriSchemeHttps;
            port = DefaultPort;
            getOperation = XmlRestOperationType.HttpGet;
            setOperation = XmlRestOperationType.HttpPost;
            additionalHintValues = new Dictionary<string, string>();
            SetResponseXPath = string.Empty;
        }

        /// <summary>
        /// SetTicketId stays null with this overload, so Id leaves out its segment.
        /// </summary>
        public XmlRestSetting(string upath, string xpath, string getTicket, string value)
            : this(upath, xpath)
        {
            GetTicketId = getTicket;
            Value = value;
        }

        public XmlRestSetting(string upath,
                              string xpath,
                              string getTicket,
                              string setTicket,
                              string value) : this(upath, xpath)
        {
            GetTicketId = getTicket;
            SetTicketId = setTicket;
            Value = value;
        }

        public bool CacheGet { get; set; } = true;

        public string Id
        {
            get
            {
                // Tickets are tested against null, not empty, so an empty ticket still adds a ':'.
                // Only selector values are used, in dictionary enumeration order, and keys are
                // not. For example, path "/a", XPath "x/y", get ticket "g", no set ticket and
                // selectors {k1:"1", k2:"2"} give "/a.(x/y):g.1.2".
                var id = $"{UriPath}.({Xpath})";
                if (GetTicketId != null)
                {
                    id = $"{id}:{GetTicketId}";
                }
                if (SetTicketId != null)
                {
                    id = $"{id}:{SetTicketId}";
                }
                if (Selectors.Count > 0)
                {
                    id = $"{id}.{string.Join(".", Selectors.Values.ToArray())}";
                }
                return id;
            }
        }

        public string UriPath
        {
            get { return upath; }
            set { upath = value; }
        }

        public string Xpath
        {
            get { return xpath; }
            set { xpath = value; }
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

        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        public string Scheme
        {
            get { return scheme; }
            set { scheme = value; }
        }

        /// <summary>
        /// This is not set by any constructor, so it keeps the enum's default value until assigned.
        /// </summary>
        public EapHttpContentType ContentTypeHeader { get; set; }

        /// <summary>
        /// There is no setter, so callers change selectors by editing this dictionary, and every
        /// change alters Id.
        /// </summary>
        public Dictionary<string, string> Selectors
        {
            get { return selectors; }
        }

        public XmlRestOperationType GetOperation
        {
            get { return getOperation; }
            set { getOperation = value; }
        }

        public XmlRestOperationType SetOperation
        {
            get { return setOperation; }
            set { setOperation = value; }
        }

        /// <summary>
        /// Defaults to false, because the constructors never assign keepAlive.
        /// </summary>
        public bool KeepAlive
        {
            get { return keepAlive; }
            set { keepAlive = value; }
        }

        /// <summary>
        /// Unlike Selectors, this dictionary can be replaced whole through the setter.
        /// </summary>
        public Dictionary<string, string> AdditionalHintValues
        {
            get { return additionalHintValues; }
            set { additionalHintValues = value; }
        }

        public string SetResponseXPath { get; set; }

        /// <summary>
        /// Stays null unless assigned, because no constructor sets it.
        /// </summary>
        public string ConnectionHeader { get; set; }
    }
}
