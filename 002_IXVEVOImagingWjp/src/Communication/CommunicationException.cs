/*
 * Abstract base for communication-layer errors, derived from WjpException; every constructor
 * passes its message and inner exception unchanged to the base.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication
{
    public abstract class CommunicationException : WjpException
    {
        public CommunicationException()
            : base()
        {
        }

        public CommunicationException(string message)
            : base(message)
        {
        }

        public CommunicationException(string message, Exception e)
            : base(message, e)
        {
        }
    }
}
