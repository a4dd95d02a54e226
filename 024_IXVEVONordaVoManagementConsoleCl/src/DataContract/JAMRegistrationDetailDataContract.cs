using System.Runtime.Serialization;

namespace IXVEVO.NordaVo.ManagementConsole.Client.CommunicationManagerContract.DataContract
{
    /// <summary>
    /// Data contract class of jam registration detail
    /// </summary>
    public class JAMRegistrationDetailDataContract
    {
        /// <summary>
        /// DC registration key 
        /// </summary>
        [DataMember]
        public string DCRegistrationkey { get; set; }

        /// <summary>
        /// Registration key of the JAM
        /// </summary>
        [DataMember]
        public string JamRegistrationkey { get; set; }

        /// <summary>
        /// User first name of JAM
        /// </summary>
        [DataMember]
        public string JamFirstName { get; set; }

        /// <summary>
        /// User last name of JAM
        /// </summary>
        [DataMember]
        public string JamLastName { get; set; }

        /// <summary>
        /// Email id of JAM user
        /// </summary>
        [DataMember]
        public string JamEmail { get; set; }

        /// <summary>
        /// Phone number of JAM user
        /// </summary>
        [DataMember]
        public string JamPhone { get; set; }

        /// <summary>
        /// Notes of user description
        /// </summary>
        [DataMember]
        public string JamNotes { get; set; }

        /// <summary>
        /// Version of JAM
        /// </summary>
        [DataMember]
        public string JamVersion { get; set; }

        /// <summary>
        /// Feature state of version (Blocked,Internal or External)
        /// </summary>
        [DataMember]
        public string JamStatus { get; set; }

        /// <summary>
        /// Unique name of JAM installation
        /// </summary>
        [DataMember]
        public string InstanceName { get; set; }

        /// <summary>
        /// Contact detail of user
        /// </summary>
        [DataMember]
        public string Contact { get; set; }

        /// <summary>
        /// Contact detail of user
        /// </summary>
        [DataMember]
        public string Contact2 { get; set; }
        /// <summary>
        /// Server type information like jam,mc software,lite
        /// </summary>
        [DataMember]
        public string ServerTypeId { get; set; }
    }
}
