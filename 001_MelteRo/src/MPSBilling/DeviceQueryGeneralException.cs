using System;

namespace MPSBilling
{
    /**
     * Signifies a problem during current device query.
     * This class shold never be thrown directly. Sub-classes have
     * been created to elaborate the nature of the problem in a
     * well defined way. This class will be kept for historical
     * purposes only.
     */
    [Serializable]
    public class
        DeviceQueryGeneralException : DeviceQueryException
    {
        private const long serialVersionUID = 3256446923417073457L;

        public DeviceQueryGeneralException()
        {
        }

        public DeviceQueryGeneralException(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Same parsing rule as the base: text before the first space, or null if there is none.
        /// </summary>
        public override string Code
        {
            get
            {
                // requires that most of these exceptions that extend this
                // class are formatted as: "[XXX][-XXX] [verbage]"
                string msg = Message;

                string code = null;
                var spaceOffset = msg.IndexOf(' ');
                if (spaceOffset != -1)
                {
                    code = msg.Substring(0, spaceOffset);
                }
                return code;
            }
        }

        /// <summary>
        /// Text after the first space, or null when the message has no space.
        /// </summary>
        public override string Verbage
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
