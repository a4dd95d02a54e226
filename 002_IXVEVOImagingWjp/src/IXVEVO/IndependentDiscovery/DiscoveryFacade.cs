using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Text.RegularExpressions;

using IXVEVO.Imaging.Wjp.Core.Framework;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Manager;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;
using IXVEVO.Imaging.Wjp.Communication.Throttle;

namespace IXVEVO.IndependentDiscovery
{
	/// <summary>
	/// Validates a request, wraps it in a discovery agent and queues it in
	/// MultipleRequestsThreadSafe. Only the request that brings the queue length to one is started
	/// from here. Configuration values are copied into each agent when it is created.
	/// </summary>
	public class DiscoveryFacade : IDiscoveryFacade
	{
		#region Member variables

        /// <summary>
        /// Static, so the enqueue-and-count step is serialised across every instance of this class,
        /// not just within one.
        /// </summary>
        private static readonly object _operationLock = new object();
        private static ITracer _tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryFacade));
        private ProtocolHelper protocolHelper;

        internal delegate void StartStopDiscoveryDelegate();

		/// <summary>
		/// 1 means a notification after every resolved device. The setter keeps this within
		/// 1..1000.
		/// </summary>
		private int _notificationSlicingCount = 1;
		/// <summary>
		/// The setter keeps this within 128..1024. 512 applies until a valid value is set.
		/// </summary>
		private int _threadPoolSize = 512;
		private const int _minSliceValue = 1;
        private const int _maxSliceValue = 1000;
	    private const int _minThreadPoolSize = 128;
	    private const int _maxThreadPoolSize = 1024;
		private bool _isOneWattCheckNeeded;
		private bool _refreshConfigurationItems;
		// used for IP API parameter validation
		private string _ipRangeRegEx = @"\b(?:\d{1,3}\.){3}\d{1,3}\b";
		private bool _enablePCConnectDiscovery;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public DiscoveryFacade()
		{    
            //create instance of Protocol helper
            protocolHelper = new ProtocolHelper();
		}
		#endregion
			
		#region Private methods

        /// <summary>
        /// Validate the start and end IP
        /// </summary>
        /// <param name="ipRangeCollection">List of IP Range</param>
        /// <returns>
        /// TRUE - Valid Range
        /// FALSE - Some Error in Range
        /// </returns>
        private bool IsValidIPRangeCollection(IPRangeCollection ipRangeCollection)
        {
            // An empty collection passes, but StartDiscovery rejects that case before calling
            // this. The first failing range stops the loop and returns false.
            foreach (IPRange ipRange in ipRangeCollection)
            {

                try
                {
                    // An IPv6 range must name a single address. The comparison is on the strings,
                    // so two spellings of the same address count as different. A pair where only
                    // one end is IPv6 goes to the IPv4 checks below.
                    if (protocolHelper.IsValidIPv6Address(ipRange.StartIpAddress) && protocolHelper.IsValidIPv6Address(ipRange.EndIpAddress))
                    {
                        //ipv6 address - check for equality
                        if (ipRange.StartIpAddress != ipRange.EndIpAddress)
                        {
                            _tracer.Debug("IsValidIPRangeCollection() - IPRange is not supported for IPV6");
                            return false;
                        }
                    }
                    else
                    {
                        // The pattern is not anchored and accepts parts up to 999, so it only
                        // requires a dotted quad somewhere in the string. IPAddress.Parse below
                        // throws on text it cannot read, and the catch turns that into false.
                        Match startIpMatch = Regex.Match(ipRange.StartIpAddress, _ipRangeRegEx);
                        Match endIpMatch = Regex.Match(ipRange.EndIpAddress, _ipRangeRegEx);

                        if (!startIpMatch.Success)
                        {
                            _tracer.Debug("IsValidIPRangeCollection() - StartIP is not in correct format");
                            return false;
                        }

                        if (!endIpMatch.Success)
                        {
                            _tracer.Debug("IsValidIPRangeCollection() - EndIP is not in correct format");
                            return false;
                        }

                        System.Net.IPAddress startAddress = System.Net.IPAddress.Parse(ipRange.StartIpAddress);
                        System.Net.IPAddress endAddress = System.Net.IPAddress.Parse(ipRange.EndIpAddress);

                        if (!IpRange.IsValidRange(startAddress, endAddress))
                        {
                            _tracer.Debug("IsValidIPRangeCollection() - not a valid range");
                            return false;
                        }

                        if (IpRange.IsOutOfRange(startAddress, endAddress, false))
                        {
                            _tracer.Debug("IsValidIPRangeCollection() - out of range");
                            return false;
                        }

                        // Runs last, after both strings matched the dotted pattern and parsed,
                        // because it cuts the text at the first dot and converts that part to a
                        // number.
                        if (!IpRangeCustomValidation(ipRange))
                        {
                            _tracer.Debug("IsValidIPRangeCollection() - custom validation failed");
                            return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from parsing or the range helpers rejects the whole collection
                    // instead of reaching the caller.
                    _tracer.Debug("IsValidIPRangeCollection() - exception caught", ex);
                    return false;
                }
            }
            return true;
        }

		/// <summary>
		/// Method which has Custom Validation
		/// </summary>
		/// <remarks>
		/// This is due to a bug in IpRange.IsValidRange and IsOutOfRange
		/// as there could be other validation failures as well
		/// </remarks>
        /// <param name="ipRange">IPRange to validate</param>
		/// <returns>True on success, false otherwise</returns>
        private bool IpRangeCustomValidation(IPRange ipRange)
		{
			int startDotIndex = ipRange.StartIpAddress.IndexOf(".");
			int endDotIndex = ipRange.EndIpAddress.IndexOf(".");

			string startFirstSegment = ipRange.StartIpAddress.Substring(0, startDotIndex);
			string endFirstSegment = ipRange.EndIpAddress.Substring(0, endDotIndex);

		    const int maxIPTagValue = 253;

			// Start IP should not be less than 1.0.0.0
			if (Convert.ToInt32(startFirstSegment) == 0 || Convert.ToInt32(startFirstSegment) > maxIPTagValue)
			{
				return false;
			}

			// End IP should not be greater than 253.0.0.0
            if (Convert.ToInt32(endFirstSegment) == 0 || Convert.ToInt32(endFirstSegment) > maxIPTagValue)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Convert an LDAP path to the proper format
		/// </summary>
		/// <remarks>Simply uppercases the ldap portion of the path</remarks>
		/// <returns>The new path</returns>
		private string ConvertLdapPath(string ldapPath)
		{
			if(!string.IsNullOrEmpty(ldapPath) && ldapPath.Length > 4)
			{
				string first4 = ldapPath.Substring(0, 4);

				if(first4.ToLower() == "ldap")
				{
					return first4.ToUpper() + ldapPath.Substring(4, ldapPath.Length - 4);
				}
			}

			return ldapPath;
		}
        #endregion

        #region IDiscoveryFacade Members

        #region Configuration Properties
        /// <summary>
        /// Notification Slicing Value - The Count defines after how many 
        /// resolved device the notification should be send
        /// </summary>
        public int NotificationSlice
        {
            get { return _notificationSlicingCount; }
            set
            {
                // Values outside 1..1000 are ignored without error, so setting 0 or 1001 leaves
                // the previous value.
                if ((value >= _minSliceValue) && (value <= _maxSliceValue))
                {
                    _notificationSlicingCount = value;
                }
            }
        }

		/// <summary>
		/// Refresh Configuration Items before each discovery
		/// </summary>
		public bool RefreshConfigurationItems
		{
			get
			{
				return _refreshConfigurationItems;
			}

			set
			{
				_refreshConfigurationItems = value;
			}
		}

        /// <summary>
        /// Logging Level Control - Log4Net Settings
        /// </summary>
        public static LogLevel LoggingLevel
        {
            // Static and shared by every instance. Enum.Parse throws if the tracer reports a name
            // that LogLevel does not define.
            get => (LogLevel)System.Enum.Parse(typeof(LogLevel), _tracer.LoggingLevel);

            set => _tracer.LoggingLevel = System.Enum.GetName(typeof(LogLevel), value);
        }

        /// <summary>
        /// Thread Pool Size for Discovery Request
        /// </summary>
        public int ThreadPoolSize
        {
            get
            {
                return _threadPoolSize;
            }

            set
            {
                // Values outside 128..1024 are ignored without error.
                if (value >= _minThreadPoolSize && value <= _maxThreadPoolSize)
                {
                    _threadPoolSize = value;
                }
            }
        }

        /// <summary>
        /// Instruct this component to remove all 
        /// non 1-Watt device during the Discovery process.
        /// This option is DISABLED by default
        /// </summary>
        public bool OneWattCheckNeeded
		{
			get
			{
				return _isOneWattCheckNeeded;
			}

			set
			{
				_isOneWattCheckNeeded = value;
			}
		}

		/// <summary>
		/// Gets or sets enable active directory mocking.
		/// </summary>
		public bool EnableADMock { get; set; }

        /// <summary>
        /// Instruct this component to enable/disable PC Connected 
        /// Discovery.
        /// This option is DISABLED by default
        /// </summary>
        public bool EnablePCConnectDiscovery
        {
            get
            {
                return _enablePCConnectDiscovery;
            }

            set
            {
                _enablePCConnectDiscovery = value;
            }
        }
        #endregion Configuration Properties

        #region Start Discovery

        /// <summary>
		/// Start Discovery
		/// </summary>
		/// <param name="discoveryId">Guid of discovery session</param>
		/// <param name="ipCollection">IP Range to Discover </param>
		/// <param name="dc">Discovery Credential</param>
		/// <param name="callbackObj">Callback object</param>
		public void StartDiscovery(Guid discoveryId, IPRangeCollection ipCollection, DiscoveryCredentials dc, IDiscoveryObject callbackObj)
		{
			StartDiscovery(discoveryId, ipCollection, dc, callbackObj, null, null);
		}

        /// <summary>
        /// Start Discovery
        /// </summary>
        /// <param name="discoveryId">Guid of discovery session</param>
		/// <param name="ipCollection">IP Range to Discover </param>
		/// <param name="dc">Discovery Credential</param>
		/// <param name="callbackObj">Callback object</param>
        /// <param name="oidCollection">Dictionary of custom oids</param>
        /// <param name="hpSupportedDeviceModelCollection">List which holds IXVEVO supported device model names</param>
	    public void StartDiscovery(Guid discoveryId, IPRangeCollection ipCollection, DiscoveryCredentials dc, IDiscoveryObject callbackObj, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            // Checks run in this order: empty id, null collection, no ranges, invalid ranges. Each
            // one throws before anything is queued.
            _tracer.Debug("StartDiscovery() - IPRANGE - ENTRY");

            // CancelDiscovery later looks requests up by this id, so the empty Guid is not
            // accepted.
            if (discoveryId.Equals(Guid.Empty))
            {
                throw new ArgumentException("StartDiscovery() - IPRANGE - Guid Cannot be empty", "discoveryId");
            }

            if (ipCollection == null)
            {
                throw new ArgumentNullException("ipCollection",
                    "StartDiscovery() - IPRANGE - IPRangeCollection is Null");
            }

            // Null credentials become a default instance, so the agent never receives null.
            if (dc == null)
            {
                dc = new DiscoveryCredentials();
            }
 
            if (ipCollection.Count == 0)             
            {
                throw new EAPDiscoveryException("StartDiscovery() - IPRANGE - IPRangeCollection does not have any IP Range set");
            }

            if (!IsValidIPRangeCollection(ipCollection))
            {
                throw new EAPDiscoveryException("StartDiscovery() - IPRANGE - IPRangeCollection is Not Valid");
            }

            // Reached only after validation, so a rejected request never reloads settings.
            if (_refreshConfigurationItems)
            {
                _tracer.Debug("StartDiscovery() - IPRANGE - Refreshing configuration items");
                // Update the settings from the file
                ConfigurationHelper.Instance.UpdateConfigurationItems();
            }

            // Slice size, pool size and the two flags are value types copied here, so changing
            // them later does not affect this queued request.
            IPRangeDiscoveryAgent discoveryAgent = new IPRangeDiscoveryAgent(discoveryId, ipCollection, dc,
                callbackObj, _notificationSlicingCount, _threadPoolSize, _isOneWattCheckNeeded, _enablePCConnectDiscovery, oidCollection, hpSupportedDeviceModelCollection);

            // Enqueue and the count check happen under one lock, so of two concurrent calls only
            // one can see a count of one and start its agent. Requests that find others already
            // queued are not started here.
            lock (_operationLock)
            {
                _tracer.Debug("StartDiscovery() - IPRANGE - Enqueue the request : " + discoveryId.ToString());

                MultipleRequestsThreadSafe.Enqueue(discoveryId, discoveryAgent);
 
                if (MultipleRequestsThreadSafe.Count() == 1)
                {
                    _tracer.Debug("StartDiscovery() - IPRANGE - first item in queue - Start it");
                    MultipleRequestsThreadSafe.Peek();
                    // Discover is handed to ThreadUtil.FireAndForget instead of being called
                    // inline, so the lock is not held while discovery runs.
                    ThreadUtil.FireAndForget(new StartStopDiscoveryDelegate(discoveryAgent.Discover), null);
                }

                _tracer.Debug("StartDiscovery() - IPRANGE - EXIT");
            }
        }

        /// <summary>
        /// Start Discovery
        /// </summary>
        /// <param name="discoveryId">Guid of discovery session</param>
		/// <param name="ldapTree">LDAP tree</param>
		/// <param name="skipAd">Skip Active Directory</param>
		/// <param name="numberOfRouterHops">Count of router hops</param>
		/// <param name="dc">Discovery Credential</param>
		/// <param name="callbackObj">Callback object</param>
        /// <param name="oidCollection">Dictionary of custom oids</param>
        /// <param name="hpSupportedDeviceModelCollection">List which holds IXVEVO supported device model names</param>
	    public void StartDiscovery(Guid discoveryId, string ldapTree, bool skipAd, int numberOfRouterHops, DiscoveryCredentials dc, IDiscoveryObject callbackObj, IDictionary<string, OidType> oidCollection, IEnumerable<string> hpSupportedDeviceModelCollection)
        {
            _tracer.Debug("StartDiscovery() - AUTO - ENTRY");

            // Unlike the IP range overload, this one does not validate ldapTree. Null or empty
            // passes through ConvertLdapPath unchanged.
            if (discoveryId.Equals(Guid.Empty))
            {
                throw new ArgumentException("StartDiscovery() - AUTO - Guid Cannot be empty", "discoveryId");
            }

            if (dc == null)
            {
                dc = new DiscoveryCredentials();
            }

            AutoDiscoveryAgent discoveryAgent = new AutoDiscoveryAgent(discoveryId, ConvertLdapPath(ldapTree), skipAd,
                numberOfRouterHops, dc, callbackObj, _notificationSlicingCount, _threadPoolSize, _isOneWattCheckNeeded, _enablePCConnectDiscovery, oidCollection, hpSupportedDeviceModelCollection);
            
			// The mock flag is copied at request time, so later changes do not affect this agent.
			discoveryAgent.EnableADMock = this.EnableADMock;

            if (_refreshConfigurationItems)
            {
                _tracer.Debug("StartDiscovery() - AUTO - Refreshing configuration items");
                // Update the settings from the file
                ConfigurationHelper.Instance.UpdateConfigurationItems();
            }

            lock(_operationLock)
            {
                _tracer.Debug("StartDiscovery() - AUTO - Enqueue the request : " + discoveryId.ToString());

                MultipleRequestsThreadSafe.Enqueue(discoveryId, discoveryAgent);

                if (MultipleRequestsThreadSafe.Count() == 1)
                {
                    _tracer.Debug("StartDiscovery() - AUTO - first item in queue - Start it");
                    MultipleRequestsThreadSafe.Peek();
                    ThreadUtil.FireAndForget(new StartStopDiscoveryDelegate(discoveryAgent.Discover), null);
                }

                _tracer.Debug("StartDiscovery() - AUTO - EXIT");
            }

        }

		/// <summary>
		/// Start Discovery
		/// </summary>
		/// <param name="discoveryId">Guid of discovery session</param>
		/// <param name="ldapTree">LDAP tree</param>
		/// <param name="skipAd">Skip Active Directory</param>
		/// <param name="numberOfRouterHops">Count of router hops</param>
		/// <param name="dc">Discovery Credential</param>
		/// <param name="callbackObj">Callback object</param>
		public void StartDiscovery(Guid discoveryId, string ldapTree, bool skipAd, int numberOfRouterHops, DiscoveryCredentials dc, IDiscoveryObject callbackObj)
		{
			StartDiscovery(discoveryId, ldapTree, skipAd, numberOfRouterHops, dc, callbackObj, null, null);
		}

		#endregion

		#region Cancel Discovery

		/// <summary>
		/// Cancel Discovery
		/// </summary>
		/// <param name="discoveryId">
		/// GUId of session
		/// (GUID returned to IDiscoveryObject from StartDiscovery)
		/// </param>
		public void CancelDiscovery(Guid discoveryId)
        {
            // An id that RemoveFromList does not find throws EAPDiscoveryException. A found id is
            // removed, and Cancel is dispatched only when it is the current request.
            _tracer.Debug("CancelDiscovery() - ENTRY");

            if (MultipleRequestsThreadSafe.RemoveFromList(discoveryId))
            {
                _tracer.Debug("CancelDiscovery() - Removed the GUID from List");
                
                // Only cancel the discovery session if it's currently running
                if (MultipleRequestsThreadSafe.IsCurrent(discoveryId))
                {
                    _tracer.Debug("CancelDiscovery() - Canceling the current request");

                    // Cancel runs through FireAndForget, so this method may return before the
                    // running discovery has stopped.
                    ThreadUtil.FireAndForget(new StartStopDiscoveryDelegate(MultipleRequestsThreadSafe.GetCurrentQueueItem().Cancel), null);
                }
            }
            else
            {
                _tracer.Error("CancelDiscovery() - The GUID requested is invalid: " + discoveryId.ToString());
                throw new EAPDiscoveryException(string.Format("CancelDiscovery() - The GUID requested is invalid: {0}", discoveryId.ToString()));
            }

            _tracer.Debug("CancelDiscovery() - EXIT");
        }

        /// <summary>
        /// Cancels all started/pending discovery requests. This is an 
        /// asynchronous call.
        /// </summary>
        public void CancelAllDiscovery()
        {
            _tracer.Debug("CancelAllDiscovery() - ENTRY");
            // Pending requests are removed before the current one is cancelled. Cancel is
            // dispatched asynchronously, so the call returns before it completes.
            MultipleRequestsThreadSafe.RemoveAllFromList();

            IDiscoveryBase currentQueueItem = MultipleRequestsThreadSafe.GetCurrentQueueItem();

            if (currentQueueItem != null)
            {
                _tracer.Debug("CancelAllDiscovery() - Canceling the current request");

                ThreadUtil.FireAndForget(new StartStopDiscoveryDelegate(currentQueueItem.Cancel), null);
            }
            _tracer.Debug("CancelAllDiscovery() - EXIT");
        }

        /// <summary>
        /// Note: This method cancels all discovery and blocks while 
        /// the current task is canceled synchronously. Use with caution.
        /// </summary>
        private void CancelAllDiscoveryAndWait()
        {
            _tracer.Debug("CancelAllDiscoveryAndWait() - ENTRY");
            MultipleRequestsThreadSafe.RemoveAllFromList();

            IDiscoveryBase currentQueueItem = MultipleRequestsThreadSafe.GetCurrentQueueItem();

            if (currentQueueItem != null)
            {
                _tracer.Debug("CancelAllDiscoveryAndWait() - Canceling the current request");

                // Called on this thread, so the method blocks until Cancel returns.
                currentQueueItem.Cancel();
            }
            _tracer.Debug("CancelAllDiscoveryAndWait() - EXIT");
        }

        /// <summary>
        /// Clean-up and last-minute cancel.
        /// </summary>
        public void Cleanup()
        {
            // Cancelling synchronously first means Cancel has returned before the shared
            // components are disposed. Instance creates the singleton if none exists, so the
            // Dispose call is never skipped. Dispose clears the singleton, and a later Instance
            // builds a new one.
            CancelAllDiscoveryAndWait();

            IndyDiscovery.Instance?.Dispose();
        }
        #endregion Cancel Discovery
        #endregion

    }
}
