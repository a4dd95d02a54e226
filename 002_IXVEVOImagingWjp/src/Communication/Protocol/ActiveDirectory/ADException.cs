/*
 * Exception type for Active Directory errors. Its constructors pass the message and the inner
 * exception straight to the WjpException base.
 */
using System;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol.ActiveDirectory
{
    [Serializable]
    public class ADException : WjpException
    {
        public ADException() { }
        public ADException(string message) : base(message) { }
        public ADException(string message, Exception e) : base(message, e) { }
    }
}
