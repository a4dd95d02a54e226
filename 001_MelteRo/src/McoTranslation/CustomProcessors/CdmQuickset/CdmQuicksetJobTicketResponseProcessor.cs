namespace McoTranslation.CustomProcessors.CdmQuickset
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using MelteRo;
    using McoCommonLib.MCObjectModel;
    using McoTranslation.Message;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Contains the logic to convert the jsonstring to collection object
    /// </summary>
    public class CdmQuicksetJobTicketResponseProcessor : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CdmQuicksetJobTicketResponseProcessor"/> class
        /// </summary>
        /// <param name="mcoResponse">Mco device response</param>
        /// <param name="operationType">request operation type</param>
        public CdmQuicksetJobTicketResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
            : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// converting string to collection object
        /// </summary>
        /// <param name="mcoName">mco name</param>
        /// <returns>return true/false</returns>
        public override bool Process(string mcoName)
        {
            // response processor, for set
            if (this.operationType == RequestOperationType.Set)
            {
                // Precondition: an item named mcoName must exist, or the Value access below
                // throws. Nothing in this method catches that.
                var result = mcoResponse.McoResponses.Keys.FirstOrDefault(a => a.Name.Equals(mcoName));
                // This item is removed on every Set, whether or not the ticket value was
                // rewritten.
                var JobTicket = mcoResponse.McoResponses.Keys.FirstOrDefault(a => a.Name.Equals("EmailToList"));
                if (result.Value != null)
                {
                    // On Set, Value must be a JSON object text with a ticketId. Parse throws on
                    // anything else, and a missing ticketId makes SelectToken return null, so
                    // value.ToString throws.
                    JObject JsonBuilder = (JObject)JObject.Parse(result.Value.ToString());
                    JToken value = JsonBuilder.SelectToken("ticketId");
                    result.Value = value.ToString();
                }
                mcoResponse.RemoveMcoResponse(JobTicket);
            }

            // response processor for get
            if (this.operationType == RequestOperationType.Get)
            {
                var result = mcoResponse.McoResponses.Keys.FirstOrDefault(a => a.Name.Equals(mcoName));
                if (result.Value != null)
                {
                    // On Get, Metadata must be non-null. The list is wrapped as the single entry
                    // of a collection, so a Value that is not a List<Mco> ends up as one null
                    // entry.
                    result.Metadata.Capabilities["ValueType"] = ValueType.McoCollectionSet;
                    Collection<List<Mco>> myCol = new Collection<List<Mco>>();
                    List<Mco> List = result.Value as List<Mco>;
                    myCol.Add(List);
                    result.Value = myCol;
                }
            }

            // Always true; failures surface only as exceptions to the caller.
            return true;
        }
    }
}
