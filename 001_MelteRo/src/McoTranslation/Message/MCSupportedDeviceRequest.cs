using McoCommonLib.MCObjectModel;
using McoTranslation.RequestHandler;
using System;

namespace McoTranslation.Message
{
    /// <summary>
    /// Get a list of devices that support the given MCO.
    /// </summary>
    public class MCSupportedDeviceRequest : IRequest
    {
        private MCFamily mcFamily;
        private String modelName;
        public MCFamily MCFamily { get { return mcFamily; } }
        public String ModelName { get { return modelName; } }
        public MCInfo MCInfo { get; internal set; }

        /// <summary>
        /// The family overload accepts any family, including Unknown, and leaves the model null.
        /// </summary>
        public MCSupportedDeviceRequest(MCFamily mcFamily) : this(mcFamily, null)
        {
        }

        /// <summary>
        /// Only the model-name path rejects null or empty names; the check runs after the private
        /// constructor has already assigned the fields.
        /// </summary>
        public MCSupportedDeviceRequest(String modelName) : this(MCFamily.Unknown, modelName)
        {
            if (String.IsNullOrEmpty(modelName))
            {
                throw new ArgumentException("Null or empty modelName.");
            }
        }

        /// <summary>
        /// Private, so callers must choose exactly one of family or model name.
        /// </summary>
        private MCSupportedDeviceRequest(MCFamily mcFamily, String modelName)
        {
            this.mcFamily = mcFamily;
            this.modelName = modelName;
        }

        /// <summary>
        /// Gets the response to this request.
        /// </summary>
        /// <returns>an <see cref="IResponse"/> object.</returns>
        public IResponse GetResponse()
        {
            // the response is an object with a collection of supported devices
            MCSupportedDeviceRequestHandler requestHandler = new MCSupportedDeviceRequestHandler(this);
            return requestHandler.GetResponse();
        }
    }
}
