/*
 * Asks the IPP client for the printer id and returns it, or fails with a null result when the id
 * comes back null or empty.
 */
using MelteRo.Pipes;
using System;

namespace MelteRo.Steps
{
    /// <summary>
    /// Returns the printer id acquired via IPP
    /// </summary>
    internal class PipelineStepGetBitronicsIpp : PipelineStep
    {
        #region Fields
        private INetworkManagerIpp ippClient;
        #endregion
		#region Properties
        /// <summary>
        /// Returns the injected client, or NetworkManager.Instance when none has been set.
        /// </summary>
        internal INetworkManagerIpp IppClient
        {
            private get { return ippClient ?? NetworkManager.Instance; }
            set { ippClient = value; }
        }
        #endregion
		#region Methods
        protected override bool Execute(out Object stepResult)
        {
            // An empty id counts as failure just like a null one.
            string bitronicParams = IppClient.GetPrinterId(Pipeline);
            if (String.IsNullOrEmpty(bitronicParams))
            {
                stepResult = null;
                return false;
            }
            stepResult = bitronicParams;
            return true;
        }
        #endregion
    }
}
