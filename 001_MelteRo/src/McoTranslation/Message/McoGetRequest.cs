using McoCommonLib.MCObjectModel;
using McoTranslation.RequestHandler;
using System;
using System.Collections.Generic;

namespace McoTranslation.Message
{
    /// <summary>
    /// Requests the MCO list for a family or a model. It implements IRequest directly, so it holds
    /// no MCO collection of its own.
    /// </summary>
    public class McoGetRequest : IRequest
    {
        /// <summary>
        /// Internal fields let handlers in this assembly change the family or model after
        /// construction.
        /// </summary>
        internal MCFamily mcFamily;
        internal String modelName;

        public MCFamily MCFamily { get { return mcFamily; } }
        public String ModelName { get { return modelName; } }
        public McoSelectionMode McoSelectionMode { get; set; }

        public McoGetRequest(MCFamily mcFamily) : this(mcFamily, null)
        {
        }

        public McoGetRequest(String modelName) : this(MCFamily.Unknown, modelName)
        {
        }

        public McoGetRequest(MCFamily mcFamily, String modelName)
        {
            this.mcFamily = mcFamily;
            this.modelName = modelName;
            // All is the default selection mode until the caller narrows it.
            this.McoSelectionMode = McoSelectionMode.All;
        }

        /// <summary>
        /// Gets the response to this request.
        /// </summary>
        /// <returns>an <see cref="IResponse"/> object.</returns>
        public IResponse GetResponse()
        {
            // The response is an object with a collection of MCOs
            McoGetRequestHandler requestHandler = new McoGetRequestHandler(this);
            // The handler decides how the family and model name are used; null model names reach
            // it as they are.
            return requestHandler.GetResponse();
        }
    }
}

namespace McoTranslation.Message
{
    /// <summary>
    /// Contains information about a unique response to an <see cref="McoGetRequest"/>.
    /// </summary>
    public class McoGetResponse : IResponse
    {
        /// <summary>
        /// Gets the collection of MCO objects returned in response to the request.
        /// </summary>
        public ICollection<Mco> Mcos { get; internal set; }

        /// <summary>
        /// Gets the <see cref="ResponseResultCode"/>.
        /// </summary>
        public ResponseResultCode ResponseResultCode { get; internal set;  }

        /// <summary>
        /// Gets the <see cref="ResponseResultReason"/>.
        /// </summary>
        public ResponseResultReason ResponseResultReason { get; internal set; }
    }
}
