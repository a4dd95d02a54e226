using System;

namespace MPSBilling
{
    [Serializable]
    public abstract class
        DeviceQueryException : Exception
    {
        public DeviceQueryException()
        {
        }

        public DeviceQueryException(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Code is the text before the first space, e.g. "404-2 Not found" gives "404-2"; a message
        /// with no space gives null.
        /// </summary>
        public virtual string Code
        {
            get
            {
                // requires that most of these exceptions that extend this
                // class are formatted as: "[XXX][-XXX] [verbage]"
                string msg = Message;

                string code = null;
                // Message is never null for Exception, so IndexOf is safe here.
                var spaceOffset = msg.IndexOf(' ');
                if (spaceOffset != -1)
                {
                    code = msg.Substring(0, spaceOffset);
                }
                return code;
            }
        }

        /// <summary>
        /// Verbage is the text after the first space; with no space it is null, and a trailing
        /// space gives an empty string.
        /// </summary>
        public virtual string Verbage
        {
            get
            {
                // requires that most of these exceptions that extend this
                // class are formatted as: "[XXX][-XXX] [verbage]"
                string msg = Message;

                string verbage = null;
                var spaceOffset = msg.IndexOf(' ');
                if (spaceOffset != -1)
                {
                    verbage = msg.Substring(spaceOffset + 1);
                }
                return verbage;
            }
        }
    }
}
