/*
 * Abstract base for request processors: the constructor stores the device request and operation
 * type for subclasses, McoRequest exposes the request read-only, and each subclass implements
 * Process for one named MCO.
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
    public abstract class McoRequestProcessor : IMcoRequestProcessor, IProcessor
    {
        internal McoDeviceRequest mcoRequest = null;
        internal RequestOperationType operationType;

        protected McoRequestProcessor(McoDeviceRequest mcoRequest, RequestOperationType operationType)
        {
            this.mcoRequest = mcoRequest;
            this.operationType = operationType;
        }

        public McoDeviceRequest McoRequest { get { return mcoRequest; } }

        public abstract bool Process(String mcoName);
    }
}
