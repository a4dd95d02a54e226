/*
 * Carries an MCO family and/or a model name for a metadata lookup. GetResponse hands the request
 * to McoGetMetadataRequestHandler and returns that handler's result.
 */
using McoCommonLib.MCObjectModel;
using McoTranslation.RequestHandler;
using System;

namespace McoTranslation.Message
{
    public class McoGetMetadataRequest : McoRequest
    {
        public MCFamily MCFamily { get; internal set; }
        public String ModelName { get; internal set; }

        public McoGetMetadataRequest(MCFamily mcFamily) : this(mcFamily, null)
        {
        }

        /// <summary>
        /// There is no null or empty check here, unlike MCSupportedDeviceRequest, so ModelName may
        /// be null with the family left Unknown.
        /// </summary>
        public McoGetMetadataRequest(String modelName) : this(MCFamily.Unknown, modelName)
        {
        }

        /// <summary>
        /// This public form lets a caller set both family and model name at once. The internal
        /// setters let only this assembly change them later.
        /// </summary>
        public McoGetMetadataRequest(MCFamily mcFamily, String modelName)
        {
            this.MCFamily = mcFamily;
            this.ModelName = modelName;
        }

        /// <summary>
        /// Gets the response to this request.
        /// </summary>
        /// <returns>an <see cref="IResponse"/> object.</returns>
        public override IResponse GetResponse()
        {
            // the response is a MCO metadata object
            McoGetMetadataRequestHandler requestHandler = new McoGetMetadataRequestHandler(this);
            return requestHandler.GetResponse();
        }
    }
}
