using System;

namespace IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad
{

    /// <summary>
    /// Class for Info payload
    /// </summary>
    public class StringValuePayload
    {
        #region Class Variable
        /// <summary>
        /// String value
        /// </summary>
        private string stringValue;

       
        /// <summary>
        /// String value payload enum
        /// </summary>
        private StringValuePayloadEnum stringValuePayloadEnum;

        //Guid for the MyCommand request
        private string commandInterpreterGuid = string.Empty;

        //Result xml send by commandinterpreter 
        private string commandResultXmlString = string.Empty;

        #endregion

        #region Class properties

        /// <summary>
        /// Property for string value
        /// </summary>
        public string StringValue
        {
            get { return stringValue; }
            set { stringValue = value; }
        }

        /// <summary>
        /// Property for string value payload enum
        /// </summary>
        public StringValuePayloadEnum StringPayloadEnum
        {
            get { return stringValuePayloadEnum; }
            set { stringValuePayloadEnum = value; }
        }

        /// <summary>
        /// Property to get and set CommandInterpreterGuid
        /// </summary>
        public string CommandInterpreterGuid
        {
            get { return commandInterpreterGuid; }
            set { commandInterpreterGuid = value; }
        }
        /// <summary>
        /// Property to get and set CommandResult xml string
        /// </summary>
        public string CommandResultXmlString
        {
            get { return commandResultXmlString; }
            set { commandResultXmlString = value; }
        }

        #endregion
    }
}
