/*
 * Abstract base for response processors: the protected constructor stores the device response and
 * operation type, which subclasses read through the internal fields and callers read through
 * McoResponse. Each subclass implements Process for one named MCO.
 */
using MelteRo;
using log4net;
using log4net.Config;
using McoCommonLib.MCObjectModel;
using McoTranslation.Message;
using System;
using System.Runtime.Caching;
using System.Timers;

namespace McoTranslation.CustomProcessors
{
    public abstract class McoResponseProcessor : IMcoResponseProcessor, IProcessor
    {
        internal McoDeviceResponse mcoResponse = null;
        internal RequestOperationType operationType;
        private McoDeviceRequest mcoRequest;
        private RequestOperationType operationType1;

        protected McoResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType)
        {
            this.mcoResponse = mcoResponse;
            this.operationType = operationType;
        }

        public McoResponseProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType1)
        {
            this.mcoRequest = mcoRequest;
            this.operationType1 = operationType1;
        }

        /// <summary>
        /// Returns the response passed to the protected constructor.
        /// </summary>
        public McoDeviceResponse McoResponse { get { return mcoResponse; } }

        public abstract bool Process(String mcoName);
    }
}
