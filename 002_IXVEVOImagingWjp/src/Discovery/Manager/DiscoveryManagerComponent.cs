using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading;

using IXVEVO.Imaging.Wjp.Communication.Protocol.Dns;
using IXVEVO.Imaging.Wjp.Core.Framework;
using IXVEVO.Imaging.Wjp.Core.Framework.Utility;
using IXVEVO.Imaging.Wjp.Discovery.Client;
using IXVEVO.Imaging.Wjp.Discovery.Library;
using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;


namespace IXVEVO.Imaging.Wjp.Discovery.Manager
{
   /// <summary>
   /// Implements discovery
   /// </summary>
   /// 
   public class DiscoveryManagerComponent : IDiscoveryManagerPlus, IDiscoveryManager, IEventListener, IDisposable
   {
      /// <summary>
      /// Component name
      /// </summary>
      public static string COMPONENT_NAME = "DiscoveryManagerComponent";

      private const string QUICK_FIND = "QuickFind";

      private static ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(DiscoveryManagerComponent));
      
      private WorkerThreadPool processNodeThreadPool;
      private List<IDiscoveryMethod> discoveryMethodList; 
      private IResolverManager resolverManager;
      private IEventRouter eventRouter;
      private ProtocolHelper protocolHelper;
      private Hashtable discoveryThreads = new Hashtable();
      private bool disposed;
      private int threadPoolSize = 512;
      private PerformanceTuningSettings performanceTuningSettings;
      private DbWrapper dbWrapper;
      private DnsResolver dnsResolver;
      Dictionary< string, DateTime > listenerProcessedIPAddresses = new Dictionary<string,DateTime>();
      /// <summary>
      /// Initializes a new instance of the DiscoveryManager class.
      /// </summary>
      public DiscoveryManagerComponent(IResolverManager resolverManager, IEventRouter eventRouter, PerformanceTuningSettings performanceTuningSettings)
      {
         Guard.ArgumentNotNull(resolverManager, "resolverManager");
         Guard.ArgumentNotNull(eventRouter, "eventRouter");
         Guard.ArgumentNotNull(performanceTuningSettings, "performanceTuningSettings");
         this.resolverManager = resolverManager;
         this.eventRouter = eventRouter;
         this.protocolHelper = new ProtocolHelper();
         this.performanceTuningSettings = performanceTuningSettings;
         this.dbWrapper = new DbWrapper(new Database());
         // The property exposes the same wrapper instance that QuickFind and node processing use.
         this.DBWrapper = this.dbWrapper;
         this.dnsResolver = new DnsResolver(new DnsComponent());
         // The constructor subscribes to events and creates the node thread pool, so the settings
         // must be able to supply the pool size during construction.
         OnStart();
      }

      ~DiscoveryManagerComponent()
      {
         Dispose(false);
      }

      /// <summary>
      /// Subscribes to discovery events and creates the thread pool that
      /// processes discovered nodes.
      /// </summary>
      /// <param name="maxEventThreads">Maximum number of threads processing discovered nodes.</param>
      internal void OnStartInternal(int maxEventThreads)
      {
         eventRouter.SubscribeEvent(this, typeof(EventDiscoveryNodeDiscovered));
         eventRouter.SubscribeEvent(this, typeof(EventDiscoveryComplete));
         this.processNodeThreadPool = new PerformanceWorkerThreadPool(maxEventThreads, 
                                             "SLPListenerThreadPool");
      }

      internal void OnStopInternal()
      {
         // GetDiscoveries returns null, not an empty array, when there are no discoveries.
         Guid[] discoveries = GetDiscoveries();
         if (discoveries != null)
         {
            foreach (Guid discoveryId in discoveries)
            {
               try
               {
                  // A DiscoveryException from one stop is ignored, so the remaining discoveries
                  // are still stopped and both events are still unsubscribed.
                  this.StopDiscovery(discoveryId);
               }
               catch (DiscoveryException)
               {
               }
            }

         }

         // Unsubscribed only after every discovery has been told to stop.
         eventRouter.UnsubscribeEvent(this, typeof(EventDiscoveryNodeDiscovered));
         eventRouter.UnsubscribeEvent(this, typeof(EventDiscoveryComplete));
      }

      public IDBWrapper DBWrapper
      {
         get;
         private set;
      }

      /// <summary>
      /// Allows overriding default thread pool size in the DiscoveryThread
      /// </summary>
      public int ThreadPoolSize
      {
         get
         {
            return this.threadPoolSize;
         }
         set
         {
            this.threadPoolSize = value;
         }
      }

      /// <summary>
      /// Called by Factory
      /// </summary>
      protected void OnStart()
      {
         // Reads the pool size from the "SLPListenerThreadPool" item under this component's name,
         // and uses 5 when the item is absent.
         int maxListenerThreads = this.performanceTuningSettings.GetIntConfigItem(DiscoveryManagerComponent.COMPONENT_NAME,
                                                                                   "SLPListenerThreadPool", 
                                                                                   5);
         OnStartInternal(maxListenerThreads);
      }


      /// <summary>
      /// Called by Factory
      /// </summary>
      protected void OnStop()
      {
         OnStopInternal();
      }

      /// <summary>
      /// Gets the name of the QuickFind discovery method.
      /// </summary>
      public String QuickFindMethodName
      {
         get
         {
            return QUICK_FIND;
         }
      }

      /// <summary>
      /// Get a array of available discovery names.
      /// </summary>
      /// <returns> ArrayList of available discovery names</returns>
      public ArrayList GetDiscoveryMethods()
      {
         // Returns null rather than an empty list when no method has been registered.
         if ((discoveryMethodList == null) || (discoveryMethodList.Count < 1))
         {
            return null;
         }

         ArrayList resultList = new ArrayList();
         foreach (IDiscoveryMethod method in discoveryMethodList)
         {
            resultList.Add(method);
         }

         return resultList;
      }

      /// <summary>
      /// Get a auxilliary discovery method by method uuid. Method uuid is the 
      /// method name.
      /// </summary>
      /// <param name="methodUuid">Universally unique identifier of a method.  For auxilliary discovey plug ins</param>
      /// <returns> IDiscoveryMethod</returns>
      public IDiscoveryMethod GetDiscoveryMethod(Guid methodUuid)
      {
         // Currently not supported and/or used.
         return null;
      }

      /// <summary>
      /// Initiates a request to perform a quick find of a single network node. Quick Find  
      /// will attempt to find information about a device with very limited resources and 
      /// time. This feature will be used when a transaction with a specific node is 
      /// initiated that needs information about the node that is unavailable in the node 
      /// database. The node must be of the same managed unit type as the managed unit type. 
      /// A new node will be returned that should contain the information needed for the 
      /// transaction to take place. This should take less than one second to process. Node 
      /// must provide the address. model name, or hostname when this feature is used.
      /// </summary>
      /// <param name="address">Address of node to find.</param>
      /// <param name="credentials">List of credentials to use during find.</param>
      /// <param name="managedUnitType">Managed Unit type of node arriving. An MU type.</param>
      /// <param name="reason">Guid of last discovery.</param>
      /// <returns> 
      /// NetworkNode containing all the information that was available, at minimum the
      /// access method will be returned.  If the node is not found, NULL is returned. </returns>
      public NetworkNode QuickFind(IPAddress address, CredentialList credentials, Type managedUnitType, Guid reason)
      {
         if (address == null)
         {
            throw new DiscoveryException("QuickFind() - Address cannot be null.");
         }

         // Only IPv4 is accepted, because nodes are keyed by AddressIpv4 and IPv6 addresses are
         // rejected here.
         if (address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
         {
            throw new DiscoveryException("QuickFind() - Must be an IP V4 address.");
         }

         NetworkNode node = new NetworkNode();
         node.AddressIpv4 = address;
         node.ManagedUnitType = managedUnitType;
         node.GuidDiscovery = reason;
         return QuickFind(node, credentials);
      }

      /// <summary>
      /// Initiates a request to perform a quick find of a single network node. Quick Find  
      /// will attempt to find information about a device with very limited resources and 
      /// time. This feature will be used when a transaction with a specific node is 
      /// initiated that needs information about the node that is unavailable in the node 
      /// database. The node must be of the same managed unit type as the managed unit type.
      /// A new node will be returned that should contain the information needed for the 
      /// transaction to take place. This should take less than one second to process. Node 
      /// must provide the address. model name, or hostname when this feature is used.
      /// </summary>
      /// <param name="address">Address of node to find.</param>
      /// <param name="credentials">List of credentials to use during find.</param>
      /// <param name="managedUnitType">Managed Unit type of node arriving. An MU type.</param>
      /// <returns> 
      /// NetworkNode containing all the information that was available, at minimum the
      /// access method will be returned.  If the node is not found, NULL is returned. </returns>
      public NetworkNode QuickFind(IPAddress address, CredentialList credentials, Type managedUnitType)
      {
         // Guid.Empty stands for "no previous discovery" when no reason is given.
         return this.QuickFind(address, credentials, managedUnitType, Guid.Empty);
      }
            
      /// <summary>
      /// Initiates a request to perform a quick find of a single network node. Quick Find  
      /// will attempt to find information about a device with very limited resources and 
      /// time. This feature will be used when a transaction with a specific node is 
      /// initiated that needs information about the node that is unavailable in the node 
      /// database. The node must be of the same managed unit type as the managed unit type.
      /// A new node will be returned that should contain the information needed for the 
      /// transaction to take place. This should take less than one second to process. Node 
      /// must provide the address. model name, or hostname when this feature is used.
      /// </summary>
      /// <param name="hostname">Hostname of node to find.</param>
      /// <param name="credentials">List of credentials to use during find.</param>
      /// <param name="managedUnitType">Managed Unit type of node arriving. An MU type.</param>
      /// <param name="reason">Guid of last discovery.</param>
      /// <returns> 
      /// NetworkNode containing all the information that was available, at minimum the
      /// access method will be returned.  If the node is not found, NULL is returned. </returns>
      public NetworkNode QuickFind(string hostname, CredentialList credentials, Type managedUnitType, Guid reason)
      {
         // Only the hostname is checked here. A null managedUnitType is rejected later in the
         // private QuickFind.
         if (String.IsNullOrEmpty(hostname))
         {
            throw new DiscoveryException("QuickFind() - Hostname cannot be null or empty");
         }
         NetworkNode node = new NetworkNode();
         node.Hostname = hostname;
         node.ManagedUnitType = managedUnitType;
         node.GuidDiscovery = reason;
         return QuickFind(node, credentials);
      }


      /// <summary>
      /// Initiates a request to perform a quick find of a single network node. Quick Find  
      /// will attempt to find information about a device with very limited resources and 
      /// time. This feature will be used when a transaction with a specific node is 
      /// initiated that needs information about the node that is unavailable in the node 
      /// database. The node must be of the same managed unit type as the managed unit type.
      /// A new node will be returned that should contain the information needed for the 
      /// transaction to take place. This should take less than one second to process. Node 
      /// must provide the address. model name, or hostname when this feature is used.
      /// </summary>
      /// <param name="hostname">Hostname of node to find.</param>
      /// <param name="credentials">List of credentials to use during find.</param>
      /// <param name="managedUnitType">Managed Unit type of node arriving. An MU type.</param>
      /// <returns> 
      /// NetworkNode containing all the information that was available, at minimum the
      /// access method will be returned.  If the node is not found, NULL is returned. </returns>
      public NetworkNode QuickFind(string hostname, CredentialList credentials, Type managedUnitType)
      {
         // Guid.Empty stands for "no previous discovery" when no reason is given.
         return this.QuickFind(hostname, credentials, managedUnitType, Guid.Empty);
      }

      /// <summary>
      /// Start a new discovery operation. 
      /// </summary>
      /// <param name="settings">DiscoverySetting describes all the settings that will 
      /// be used for this service discovery operation.</param>
      /// <param name="id">The unique discovery identifier.</param>
      /// <param name="credentials">Credential list specific to the discovery.</param>
      public void StartDiscovery(DiscoverySettingsCollection settings, Guid id, CredentialList credentials)
      {
         this.StartDiscovery(settings,
                             id, 
                             credentials, 
                             null, 
                             null);
      }

      /// <summary>
      /// This method starts a discovery synchronously and is thread safe.
      /// </summary>
      /// <param name="settings">The settings to use for this discovery.</param>
      /// <param name="id">The unique identifier.</param>
      /// <param name="credentials">List of credentials to use for this discovery.</param>
      public void StartDiscovery(DiscoverySettingsCollection settings, 
                                 Guid id, 
                                 CredentialList credentials, 
                                 IDictionary<String, OidType> oidCollection,
                                 IEnumerable <String> hpSupportedDeviceModelCollection)
      {
         Tracer.Debug("StartDiscovery - " + id.ToString());

         //
         //Sanity check
         //
         if (settings == null)
         {
            Tracer.Debug("StartDiscovery - Must specify DiscoverySettings.");
            throw new DiscoveryException("Must specify DiscoverySettings.");
         }

         // discoveryMethodList stays null until Register has been called at least once, and it is
         // passed as it stands.
         DiscoveryThread thread = new DiscoveryThread(this.discoveryMethodList, 
                                                      settings, 
                                                      id, 
                                                      credentials, 
                                                      this.eventRouter, 
                                                      this.resolverManager, 
                                                      this.dnsResolver,
                                                      this.dbWrapper,
                                                      this.performanceTuningSettings,
                                                      oidCollection,
                                                      hpSupportedDeviceModelCollection);
         // The pool size is copied when the discovery starts, so a later change to ThreadPoolSize
         // only affects discoveries started afterwards.
         thread.ThreadPoolSize = this.ThreadPoolSize;
         thread.Start();
         // Keyed by the Guid's string form, which is the form every lookup uses. If the same id is
         // still present, Hashtable.Add throws ArgumentException, and by then the thread has
         // already been started.
         lock (this.discoveryThreads)
         {
            this.discoveryThreads.Add(thread.DiscoveryId.ToString(), thread);
         }

      }

      /// <summary>
      /// Stops a discovery in progress.
      /// </summary>
      public void StopDiscovery(Guid discoveryId)
      {
         Tracer.Debug("StopDiscovery - " + discoveryId.ToString());

         String id = discoveryId.ToString();
         DiscoveryThread thread = GetDiscoveryThread(id);
         if (thread == null)
         {
            Tracer.Warning("StopDiscovery - Discovery ID " +id+ " not found.");
            return;
         }

         // This should stop the discovery gracefully
         if (thread.State == DiscoveryState.Started)
         {
            thread.State = DiscoveryState.Stopped;
            // Gives the running discovery one second to see the Stopped state before it is
            // disposed. The call blocks the caller for that second.
            Thread.Sleep(1000);
         }

         // This runs whether or not the discovery was started. The entry stays in
         // discoveryThreads, because only ProcessCompletedDiscovery removes entries.
         thread.Dispose();
      }

      /// <summary>
      /// Gets an array of discoveryIds of all current outstanding discoveries.
      /// </summary>
      /// <returns>Array of discoveryIds or null if none.</returns>
      public Guid[] GetDiscoveries()
      {
         ArrayList discoveryArrayList = null;
         Guid[] discoveryGuidArray = null;

         // Enumerates every entry regardless of its state, so stopped discoveries that are still
         // in the table are included.
         lock (this.discoveryThreads)
         {
         IDictionaryEnumerator enumerator = this.discoveryThreads.GetEnumerator();
         while (enumerator.MoveNext())
         {
            if (discoveryArrayList == null)
            {
               discoveryArrayList = new ArrayList();
            }
            discoveryArrayList.Add((DiscoveryThread)enumerator.Value);
         }
         }

         if (discoveryArrayList != null)
         {
            discoveryGuidArray = new Guid[discoveryArrayList.Count];
            for (int i = 0; i < discoveryArrayList.Count; i++)
            {
               discoveryGuidArray[i] = ((DiscoveryThread)discoveryArrayList[i]).DiscoveryId;
            }
         }
         
         
         return discoveryGuidArray;
      }

      /// <summary>
      /// Gets the settings of a running discovery.
      /// </summary>
      /// <returns>Settings of the specified discovery.</returns>
      /// <param name="id">The Guid of the discovery we want the settings of.</param>
      public DiscoverySettingsCollection GetDiscoverySettings(Guid id)
      {
         String discoIdString = id.ToString();

         DiscoveryThread thread = GetDiscoveryThread(discoIdString);
         if (thread == null)
         {
            throw new DiscoveryException("GetDiscoverySettings() - Could not find Discovery " + discoIdString);
         }

         return thread.DiscoverySettings;

      }

      /// <summary>
      /// Get array of methods that perform an auxiliary discovery
      /// </summary>
      public IListenerDiscovery[] GetListenerDiscoveries()
      {
         if (this.discoveryMethodList == null)
         {
            return null;
         }

         ArrayList methods = new ArrayList();

         foreach (IDiscoveryMethod method in this.discoveryMethodList)
         {
            IListenerDiscovery listener = method as IListenerDiscovery;
            if (listener != null)
            {
               methods.Add(listener);
            }
         }

         // Returns null, not an empty array, when no registered method implements
         // IListenerDiscovery.
         if (methods.Count > 0)
         {
            IListenerDiscovery[] discoveryList = new IListenerDiscovery[methods.Count];

            for (int i = 0; i < methods.Count; i++)
            {
               discoveryList[i] = (IListenerDiscovery)methods[i];
            }
            return discoveryList;
         }

         return null;

      }

      /// <summary>
      /// Returns the current state of the Discovery.
      /// </summary>
      /// <param name="id">Discovery Id</param>
      /// <returns>DiscoveryState</returns>
      public DiscoveryState GetDiscoveryState(Guid id)
      {
         String discoIdString = id.ToString();

         DiscoveryThread thread = GetDiscoveryThread(discoIdString);
         if (thread == null)
         {
            // An unknown id reports Stopped rather than throwing, unlike GetDiscoverySettings.
            return DiscoveryState.Stopped;
         }

         return thread.State;

      }

      /// <summary>
      /// Set or remove the protocol for used in discovery. If using an unknown protocol, 
      /// it's discard protocol.
      /// </summary>
      /// <param name="protocol">protocol types</param>
      /// <param name="enabled">True if enabled otherwise false.</param>
      public void SetProtocol(Protocol protocol, bool enabled)
      {
         protocolHelper.SetProtocol(protocol, enabled);
      }

      /// <summary>
      /// Determines if an interface type is present. If using an unknown protocol, it's discard protocol.
      /// </summary>
      /// <returns> True if on interface is present  false if not.</returns>
      public bool GetProtocol(Protocol protocol)
      {
         return protocolHelper.GetProtocol(protocol);
      }

      /// <summary>
      /// Tells the discovery manager to delete a node.
      /// </summary>
      public void DeleteNetworkNode(IPAddress ipv4Addr)
      {
         // Uses a fresh Database instance rather than dbWrapper.
         Database database = new Database();
         database.DeleteNetworkNode(ipv4Addr);
      }


      /// <summary>
      /// Registers a discovery method. This is used to for auxiliary discovery 
      /// methods.
      /// </summary>
      /// <param name="discoveryMethod">IDiscoveryMethod</param>
      public void Register(IDiscoveryMethod discoveryMethod)
      {
         if (this.discoveryMethodList == null)
         {
            this.discoveryMethodList = new List<IDiscoveryMethod>();
         }

         Tracer.Debug("Register() - Registering discovery method : " + discoveryMethod.MethodName);
         // Duplicates are not checked, and registration order is kept as the order handed to each
         // new discovery.
         this.discoveryMethodList.Add(discoveryMethod);
      }

      private DiscoveryThread GetDiscoveryThread(String id)
      {

         DiscoveryThread thread = null;

         lock (this.discoveryThreads)
         {
         IDictionaryEnumerator enumerator = this.discoveryThreads.GetEnumerator();

         // Find the discovery
         while (enumerator.MoveNext())
         {
            // Compares string keys, matching the Guid.ToString form used when threads are added.
            if (enumerator.Key.ToString().Equals(id))
            {
               thread = (DiscoveryThread)enumerator.Value;
            }
         }
         }

         return thread;
      }

      /// <summary>
      /// Quickfind finds a node specified by a single address instead of
      /// an discovery object.  This find mechanism comes up with faster results
      /// than a full discover, and is used for immediate device lookup when trying
      /// to create a worksheet, because synchronous, database updated results are
      /// needed quickly.
      /// </summary>
      private NetworkNode QuickFind(NetworkNode node, CredentialList credentials)
      {
         try
         {
            // This is thrown inside the try, so it reaches the caller unchanged through the
            // DiscoveryException rethrow below.
            if (node.ManagedUnitType == null)
            {
               throw new DiscoveryException("QuickFind() - ManagedUnitType cannot be NULL");
            }

            // DNS resolution runs first, and the database lookup and the resolver then receive the
            // same node object.
            this.dnsResolver.ResolveNode(node);
            // Tags the node with the QuickFind method name, which QuickFindMethodName also
            // returns.
            node.DiscoveryMethods.Add(QUICK_FIND);
            node.LastDiscoveryMethod = QUICK_FIND;

            this.dbWrapper.FindNodeSetProperties(ref node);

            // Resolve node
            NetworkNode outputNode = this.resolverManager.ResolveNode(node, credentials);

            if (outputNode != null)
            {
               // Only a resolved node is stored. A null result is returned to the caller, meaning
               // the device was not found.
               this.dbWrapper.AddNodeDatabase(outputNode);
            }

            return outputNode;
         }
         catch (DiscoveryException)
         {
             //do not log, since it is logged in the place it came from
            throw; 
         }
         catch (DiscoveryDatabaseException dde)
         {
            // Database failures are wrapped, so callers of QuickFind only ever see
            // DiscoveryException.
            throw new DiscoveryException("QuickFind() - DiscoveryDatabaseException caught", dde);
         }
      }

      private void ProcessDiscoveredNode(Object data)
      {
         // Pool work items arrive as object, and only EventDiscoveryNodeDiscovered is valid here.
         EventDiscoveryNodeDiscovered evt = data as EventDiscoveryNodeDiscovered;

         if (evt == null)
         {
            // This is thrown on a pool thread, not to whoever raised the event.
            throw new ArgumentException("ProcessDiscoveredNode() - passed an invalid data type.");
         }

         NetworkNode node = evt.DiscoveredNode;

         try
         {
            //If we already have the node, don't process it
            if (null != this.dbWrapper.FindNodeDatabase(node))
            {
               return;
            }

            // This call may replace the node through ref, and the resolver receives the replaced
            // node.
            this.dbWrapper.FindNodeSetProperties(ref node);
            // Resolve node
            NetworkNode outputNode = this.resolverManager.ResolveNode(node, evt.Credentials);
            
            if (outputNode != null)
            {
               this.dbWrapper.AddNodeDatabase(outputNode);
                
            }
            else
            {
                
                // ProcessDiscoveredNode runs on several pool threads at once, and Dictionary
                // writes are not thread-safe, so every write to this map takes this lock.
                lock( listenerProcessedIPAddresses )
                {
                    // Only a null resolve result is recorded. Nodes already in the database, and
                    // nodes whose processing threw, are not recorded, so later events for them are
                    // queued again.
                    listenerProcessedIPAddresses[node.AddressIpv4.ToString()] = DateTime.Now;
                }

                // We don’t have enough information to give to track the device.  It probably wasn’t really a device to track.
                // Don't throw an event since devicesearchdiscovery will get an event for
                // all successful discoveries via the search discovery provider.
            }
         }
         catch (DiscoveryException de)
         {
            // Failures are logged and swallowed so that one bad node does not end the pool work
            // item.
            Tracer.Warning("ProcessDiscoveredNode() - DiscoveryException caught", de);
         }
         catch (DiscoveryDatabaseException dde)
         {
            Tracer.Warning("ProcessDiscoveredNode() - DiscoveryDatabaseException caught", dde);
         }
      }

      private void ProcessCompletedDiscovery(Guid completedDiscovery)
      {
         String discoveryId = completedDiscovery.ToString();

         // The Hashtable indexer returns null for a missing key, so an unknown or already removed
         // id is ignored.
         DiscoveryThread thread = (DiscoveryThread)discoveryThreads[discoveryId];
         if (thread != null)
         {
            try
            {
               //
               // Dispose of the thread since the discovery is finished.
               //
               thread.Dispose();
               // Removed only after Dispose succeeds. If Dispose throws one of the caught
               // exceptions, the entry stays in the table.
               lock (this.discoveryThreads)
               {
                  discoveryThreads.Remove(discoveryId);
               }

            }
            catch (System.NotSupportedException nse)
            {
               Tracer.Warning("ProcessCompletedDiscovery() - NotSupportedException caught", nse);

            }
            catch (ArgumentNullException ane)
            {
               Tracer.Warning("ProcessCompletedDiscovery() - ArgumentNullException caught", ane);
            }
         }
      }

      /// <summary>
      /// Persists the log count to configuration. A failure is only logged, so callers are never
      /// told whether the write succeeded.
      /// </summary>
      private void SetNumDiscoveryLogs(int numDiscoveryLogs)
      {
         try
         {
            //Write out to the config file
            ConfigurationHelper confHelper = ConfigurationHelper.Instance;
            ConfigurationItemString newItem = new ConfigurationItemString("SetNumDiscoveryLogs() - DiscoveryManagerComponent.NumDiscoveryLogs", null);
            newItem.StringValue = numDiscoveryLogs.ToString();
            confHelper.SetConfigurationItem(newItem);
         }
         catch (ConfigurationException ce)
         {
            Tracer.Warning("SetNumDiscoveryLogs() - Unable to Set NumDiscoveryLogs in config file.", ce);
         }
      }


      #region EVENT LISTENERS
      /// <summary>
      /// Receives a Discovery Node Discovered event whenever a listener finds a
      /// printer either as the result of an unsolicited service request or as a direct
      /// response to a discovery.
      /// </summary>
      /// <param name="theEvent">The EventDiscoveryNodeDiscovered event</param>
      public void OnEvent(Event theEvent)
      {
         if (theEvent is EventDiscoveryNodeDiscovered)
         {
            EventDiscoveryNodeDiscovered nodeDiscoveredEvent = ((EventDiscoveryNodeDiscovered)theEvent);

            // The key is the IPv4 address string, so every event must carry a DiscoveredNode with
            // AddressIpv4 set. ProcessDiscoveredNode writes the skip list under the same key.
            lock( listenerProcessedIPAddresses )
            {
            if (! this.listenerProcessedIPAddresses.ContainsKey(nodeDiscoveredEvent.DiscoveredNode.AddressIpv4.ToString()))
            {
                this.processNodeThreadPool.QueueUserWorkItem(this.ProcessDiscoveredNode, nodeDiscoveredEvent);
            }
            else 
            {
                // An address whose resolve gave no node is ignored until a full day after it was
                // recorded. The first event past that day only removes the entry and is not
                // queued, so the next report is the first one processed. For example, recorded
                // Monday 09:00, an event Tuesday 10:00 removes it and that event is dropped.
                if( listenerProcessedIPAddresses[nodeDiscoveredEvent.DiscoveredNode.AddressIpv4.ToString()].AddDays(1) < DateTime.Now )
                {
                    lock( listenerProcessedIPAddresses )
                    {
                        listenerProcessedIPAddresses.Remove(nodeDiscoveredEvent.DiscoveredNode.AddressIpv4.ToString());
                    }
                }
            }
            }


         }
         else if (theEvent is EventDiscoveryComplete)
         {
            EventDiscoveryComplete discoveryCompleteEvent = ((EventDiscoveryComplete)theEvent);
            Tracer.Debug("OnEvent() - EventDiscoveryComplete " + discoveryCompleteEvent.GuidDiscovery.ToString());

            // Completion disposes the discovery and drops it from the table, and is the only path
            // that removes entries.
            ProcessCompletedDiscovery(discoveryCompleteEvent.GuidDiscovery);
         }
      }

      #endregion



      #region IDisposable Members

      /// <summary>
      /// Dispose of the discovery manager component
      /// </summary>
      public void Dispose()
      {
         this.Dispose(true); 
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// A finalizer call (disposing false) does nothing, so OnStop and the pool's Dispose run only
      /// on an explicit Dispose.
      /// </summary>
      private void Dispose(bool disposing)
      {
         if (disposing)
         {
            // Guards against a second Dispose stopping discoveries and disposing the pool twice.
            if (!disposed)
            {
               OnStop();
               if (null != this.processNodeThreadPool)
               {
                  this.processNodeThreadPool.Dispose();
               }
            }
            this.disposed = true;
         }
      }

      #endregion IDisposable Members
   }
}
