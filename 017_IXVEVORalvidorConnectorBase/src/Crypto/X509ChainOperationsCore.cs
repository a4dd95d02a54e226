using System;
using System.Security.Cryptography.X509Certificates;
using IXVEVO.Ralvidor.Common.Utility;


namespace IXVEVO.Ralvidor.Connector.Base.Crypto
{
    /// <summary>
    /// Class wraps certain relevant members of the X509Chain within .NET
    /// </summary>
    public class X509ChainOperationsCore : IX509ChainOperations
    {
        /// <summary>
        /// Gets the Chain elements collectionn from the chain
        /// </summary>
        /// <param name="chain">the chain on which we're acting</param>
        /// <returns>The chain element collection of the object</returns>
        /// <exception cref="ArgumentNullException">If any of the parameters are null</exception>
        public X509ChainElementCollection GetChainElements(X509Chain chain)
        {
            Guard.ArgumentNotNull(chain, "chain");
            return chain.ChainElements;
        }

        /// <summary>
        /// Gets the chain status array from the chain - this is the overall chain-status - certain ChainElements
        /// may have their own distinct ChainStatus
        /// </summary>
        /// <param name="chain">the chain on which we're acting</param>
        /// <returns>The chain status array for the chain as a whole</returns>
        /// <exception cref="ArgumentNullException">If any of the parameters are null</exception>
        public X509ChainStatus[] GetChainStatus(X509Chain chain)
        {
            Guard.ArgumentNotNull(chain, "chain");
            // This is the chain-wide status; it is filled only after Build has run on the chain.
            return chain.ChainStatus;
        }

        /// <summary>
        /// Builds the chain    
        /// </summary>
        /// <param name="chain">The chain to build</param>
        /// <param name="certificate">The certificate associated with the chain</param>
        /// <returns>True if the chain builds, false otherwise</returns>
        public bool Build(X509Chain chain, X509Certificate2 certificate)
        {
            Guard.ArgumentNotNull(chain, "chain");
            Guard.ArgumentNotNull(certificate, "certificate");

            // Build returns false on any status the policy does not allow; details are in
            // ChainStatus afterwards.
            return chain.Build(certificate);
        }

        /// <summary>
        /// Returns the verification flags on the chain's policy object
        /// </summary>
        /// <param name="chain">the chain on which we're acting</param>
        /// <returns>The verification flags accessible on the chain</returns>
        public X509VerificationFlags GetVerificationFlags(X509Chain chain)
        {
            Guard.ArgumentNotNull(chain, "chain");
            // These flags are copied onto the rebuilt chain so it is judged by the same rules as
            // the original.
            return chain.ChainPolicy.VerificationFlags;
        }
    }
}
