/*
 * Runs client requests through a process-wide singleton. Each client request is registered, then
 * fanned out into one device request per device, which ThreadManager runs while threads are free;
 * other devices wait in a FIFO queue. As each device finishes, NotifyDeviceRequestCompleted
 * releases one queued device and checks whether its client request is complete, reporting that
 * once per request through events or the request's own handler. Callers poll or wait, then pull
 * results out with GetRequested*, which also unregisters them. InitializeDirectories should run
 * before the first Instance access so logging and the XML data path are set.
 */
using EapNetworkLib;
using EapXmlRepository;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using MelteRo.Pipes;

namespace MelteRo
{
	public sealed class EapDeviceManager
	{
		#region Fields
		private static readonly object SingletonLock = new object();
		private static IEapLogger log;
		private static string configDirectory;
		private static string dataDirectory;
		private static string logDirectory;
		private static bool initializedDirectories;

		/// <summary>
		/// Created lazily under SingletonLock in Instance.
		/// </summary>
		private static EapDeviceManager singletonInstance;
		
		#endregion fields

		#region Public Events
		public event EventHandler<ClientRequestCompletedEventArgs> ClientRequestCompleted;
		public event EventHandler<DeviceRequestCompletedEventArgs> DeviceRequestCompleted;
		public event EventHandler<DeviceIndicationEventArgs> DeviceIndication;
		#endregion Public Events

		#region Singleton Property

		private IDevicePersistence<string, object, double?> DevicePersistence { get; set; }

		/// <summary>
		/// Only the first call has any effect; later calls are ignored even with different
		/// directories. It takes no lock of its own, and Instance calls it under SingletonLock.
		/// </summary>
		public static void InitializeDirectories(string configDir, string dataDir, string logDir)
		{
			if (!initializedDirectories)
			{
				configDirectory = configDir;
				dataDirectory = dataDir;
				logDirectory = logDir;

				EapLog.InitializeLogging(configDirectory, logDirectory);
				log = EapLog.MelteRoraryLog;

				// initialize EapXml locations
				if (dataDirectory != null)
				{
					// Plain concatenation, so dataDir must end with a separator: for example
					// "C:\data\" gives "C:\data\eap\xml\".
					string path = String.Concat(dataDirectory, "eap", Path.DirectorySeparatorChar, "xml", Path.DirectorySeparatorChar);

					if (!Directory.Exists(path))
					{
						// A missing directory is only written to the Windows event log; the path
						// is still assigned below.
						EventLog.WriteEntry("EapDeviceManager:InitializeDirectories", "Corrupted installation.  Can't find path to xml directory: " + path, EventLogEntryType.Error);
					}

					EapXml.XmlDataDirectory = path;
				}

				initializedDirectories = true;
			}
		}

		public static EapDeviceManager Instance
		{
			get
			{
				lock (SingletonLock)
				{
					if (singletonInstance == null)
					{
						// Logging must exist before construction because the constructor writes to
						// log; if directories were already set up, this call does nothing.
						InitializeDirectories(null, null, null); // this should only occur in testing as InitializeDirectories was never called.
						singletonInstance = new EapDeviceManager();
					}
				}

				return singletonInstance;
			}
		}
		#endregion Singleton Property

		#region Locks, Collections, and Events

		private readonly object clientRequestsLock = new object();
		/// <summary>
		/// Registered client requests keyed by RequestId; they stay here until retrieved or
		/// cleared, even after completion.
		/// </summary>
		private readonly Dictionary<Guid, ClientRequest> clientRequests = new Dictionary<Guid, ClientRequest>();
		private readonly object deviceRequestsLock = new object();
		private readonly Dictionary<Guid, DeviceRequest> deviceRequests = new Dictionary<Guid, DeviceRequest>();
		private readonly object delayedDevicesLock = new object();
		/// <summary>
		/// Devices that found no free thread, released one at a time in FIFO order as other devices
		/// finish.
		/// </summary>
		private readonly Queue<DelayedDevice> delayedDevices = new Queue<DelayedDevice>();
		private readonly object completedClientRequestsLock = new object();
		/// <summary>
		/// Marks client requests whose completion was already reported; entries do not keep the
		/// ClientRequest alive.
		/// </summary>
		private readonly ConditionalWeakTable<ClientRequest, object> completedClientRequests = new ConditionalWeakTable<ClientRequest, object>();
		private readonly object stateChangeLock = new object();
		#endregion Locks, Collections and Events

		#region Constructor
		/// <summary>
		/// Persistence defaults to DefaultPersistence until SetPersistence replaces it.
		/// </summary>
		private EapDeviceManager()
		{
			log.InfoFormat("Initialized Eap Device Library version {0}", DllEngineVersion);
			DevicePersistence = new DefaultPersistence();
			log.Info("Setting the UnhandledExceptionEventHandler for the current app domain.");
			// The unhandled exception event handler will catch and log any unhandled exception that may occur.
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
		}

		~EapDeviceManager()
		{
			LogManager.Shutdown();
		}

		#endregion Constructor
		#region event handlers

		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			const string unhandledExceptionOccurredMsg = "An UnhandledException Occured";
			log.Fatal(unhandledExceptionOccurredMsg);
			Exception exception = e.ExceptionObject as Exception;
			log.Fatal("Unhandled exception message: " + exception.Message);
			log.Fatal("Stack trace:\n" + exception.StackTrace);
			// Walks the whole InnerException chain so nested causes are logged too.
			for (Exception inner_exception = exception.InnerException; inner_exception != null; inner_exception = inner_exception.InnerException)
			{
				log.Fatal("\nInner exception message: " + inner_exception.Message);
				log.Fatal("Inner stack trace:\n" + inner_exception.StackTrace);
			}
		}

		#endregion event handlers
		#region Public Interface

		/// <summary>
		/// Only sets the cancel signal on registered requests; the requests stay registered until
		/// their data is retrieved or cleared.
		/// </summary>
		public void Stop()
		{
			lock (stateChangeLock)
			{
				log.Info("EapDeviceManager.Stop entering state=stopping. Attempting to cancel any waiting tasks and enter the Stopped state.");
				log.Info("EapDeviceManager.Stop will not cancel tasks already in progress.  Work may continue for a short while after entering the stopped state.");
				CancelAllClientRequests();
				log.Info("EapDeviceManager.Stop state=stopped.  No new work will be accepted.");
			}
		}

		private void CancelAllClientRequests()
		{
			lock (clientRequestsLock)
			{
				// Keys are copied with ToList before iterating. CancelRequest takes
				// clientRequestsLock again, which is allowed because Monitor locks are reentrant
				// for the same thread.
				clientRequests.Keys.ToList().ForEach(this.CancelRequest);
			}
		}

		public void SubmitRequest(ClientRequest clientRequest)
		{

			try
			{
				log.VerboseFormat("ClientRequest submittal executing (Begin).  RequestId={0}", clientRequest.RequestId);

				// Registration comes first so completion checks and cancellation can find the
				// request. A duplicate RequestId throws here, is logged below, and no devices are
				// submitted.
				AddClientRequest(clientRequest);

				// The lock is held across the whole loop, so IsClientRequestComplete blocks until
				// every device is either started or queued; a device that finishes early cannot
				// report the request complete while later devices are still unaccounted for.
				lock (delayedDevicesLock)
				{
					foreach (DeviceAccess deviceAccess in clientRequest.Devices)
					{
						// Thread availability is checked again for each device, so one request can
						// be split between started and queued devices.
						if (ThreadManager.Instance.IsThreadAvailable)
						{
							SubmitDeviceRequest(clientRequest, deviceAccess);
						}
						else
						{
							AddDelayedDevice(deviceAccess, clientRequest);
						}
					}
				}

				log.VerboseFormat("ClientRequest submittal complete (End).  RequestId={0}", clientRequest.RequestId);
			}
			catch (Exception ex)
			{
				// Exceptions are logged and swallowed, so callers are not told about a failed
				// submission.
				log.Error(String.Format("SubmitRequest() threw an unknown exception: exceptionType= {0}, exceptionMessage= {1}, RequestId= {2}", ex.GetType().Name, ex.Message, clientRequest.RequestId));
			}
		}

		public void SubmitRequest(List<ClientRequest> clientRequestList)
		{
			// Requests are submitted one after another; because each SubmitRequest catches its own
			// errors, one failure does not stop the rest.
			foreach (ClientRequest request in clientRequestList)
			{
				SubmitRequest(request);
			}
		}

		public void SetPersistence(IDevicePersistence<string, object, double?> persistence)
		{
			DevicePersistence = persistence;
		}

		public void SetPersistedData(string key, object value, double? expirationTime)
		{
			DevicePersistence.Set(key, value, expirationTime);
		}

		public object GetSavedData(string key)
		{
			return DevicePersistence.Get(key);
		}

		public void CancelRequest(Guid clientRequestId)
		{
			lock (clientRequestsLock)
			{
				ClientRequest clientRequest;
				// An unknown or already removed id only logs a warning.
				if (clientRequests.TryGetValue(clientRequestId, out clientRequest))
				{
					log.Verbose("EapDeviceManager.CancelRequest set cancel signal to client request id=" + clientRequestId);

					// Set the cancel signal on the ClientRequest and its associated
					// paramaters that are shared with each DeviceRequest
					clientRequest.Cancel();
				}
				else
				{
					log.Warn("EapDeviceManager.CancelRequest did not attempt to cancel request id=" + clientRequestId + " because the request was already removed from the request collection.");
				}
			}
		}

		/// <summary>
		/// Enumerates clientRequests under clientRequestsLock, so concurrent adds and removes wait
		/// until the enumeration ends.
		/// </summary>
		public void CancelTask(Guid Id)
		{
			lock (clientRequestsLock)
			{
				foreach (KeyValuePair<Guid, ClientRequest> items in clientRequests)
				{
					// Requests without an McoDevicesRequestInstance are skipped; every request
					// whose instance id matches is canceled.
					if(items.Value.McoDevicesRequestInstance != null)
					{
						if (items.Value.McoDevicesRequestInstance.Id.Equals(Id))
						{
							this.CancelRequest(items.Key);
						}
					}
				}
			}
		}
		
		public void ClearRequestedClientData(Guid requestId) 
		{
			// Drops the client request and its device requests without returning the results.
			RemoveClientRequest(requestId);
		}

		public ClientResponse GetRequestedClientData(Guid clientRequestId)
		{
			// Retrieval is destructive and does not check completion: the request is unregistered,
			// so a second call returns null.
			ClientRequest clientRequest = RemoveClientRequest(clientRequestId);

			if (clientRequest == null)
			{
				log.Warn("EapDeviceManager.GetRequestedClientData clientRequest Id=" + clientRequestId + " does not exist");
				return null;
			}

			log.Verbose("EapDeviceManager.GetRequestedClientData returning the client data for request " + clientRequestId);

			return clientRequest.ClientResponse;
		}

		public DeviceResponse GetRequestedDeviceData(Guid deviceRequestId)
		{
			// Also removes the device request from its owning client request, so the result can be
			// fetched only once.
			DeviceRequest deviceRequest = RemoveDeviceRequest(deviceRequestId);

			if (deviceRequest == null)
			{
				log.Warn("EapDeviceManager.GetRequestedDeviceData deviceRequest Id=" + deviceRequestId + " does not exist");
				return null;
			}
			deviceRequest.ClientRequest.RemoveDeviceRequest(deviceRequestId);
			return deviceRequest.DeviceResponse;
		}

		public bool IsRequestReady(Guid requestId)
		{
			ClientRequest clientRequest;
			bool found;
			// Only the lookup is locked; the completeness check runs outside clientRequestsLock.
			lock (clientRequestsLock)
			{
				found = clientRequests.TryGetValue(requestId, out clientRequest);
			}
			if (found)
			{
				return IsClientRequestComplete(clientRequest);
			}
			return false;
		}

		/// <summary>
		/// Polls every millisecondsPeriod (default 250 ms) until the request reports complete. If
		/// the request is removed by another caller while waiting, the loop ends as well.
		/// </summary>
		public void WaitForRequestToFinish(ClientRequest clientRequest, int millisecondsPeriod = 250)
		{
			// Returns at once for an unregistered request. Otherwise the loop sleeps before its
			// first check, so at least one period passes; with 250 ms and a request that becomes
			// ready at 600 ms, it returns after the third sleep, at about 750 ms.
			if (IsClientRequestRegistered(clientRequest.RequestId))
			{
				for (bool allDevicesComplete = false;
					allDevicesComplete == false;
					allDevicesComplete = Instance.IsRequestReady(clientRequest.RequestId) || !IsClientRequestRegistered(clientRequest.RequestId)
					)
				{
					ThreadManager.Sleep(millisecondsPeriod, "phase=client request execution, step=waiting for request to finish");
				}
			}
		}

		public int MaxThreadCount
		{
			get { return ThreadManager.Instance.MaxThreadCount; }
			set { ThreadManager.Instance.MaxThreadCount = value; }
		}

		public string ConfigDirectory
		{
			get { return configDirectory; }
		}

		public string DataDirectory
		{
			get { return dataDirectory; }
		}

		public string LogDirectory
		{
			get { return logDirectory; }
		}

		public string DllEngineVersion
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
		}

		public string XmlDataVersion
		{
			get { return EapXml.XmlDataVersion; }
		}


		#endregion Public Interface

		/// <summary>
		/// Called once a device request finishes. The optimized strategy hands the device response
		/// straight to McoDevicesRequestInstance and reports completion to its handler; the other
		/// path raises the public events. In both paths the next queued device is released before
		/// completion is checked.
		/// </summary>
		internal void NotifyDeviceRequestCompleted(DeviceRequest deviceRequest)
		{
			if (deviceRequest.ClientRequest.useOptimizedStrategy)
			{
				deviceRequest.ClientRequest.McoDevicesRequestInstance.OnSingleDeviceRequestCompleted(deviceRequest.DeviceResponse);
				ProcessNextDelayedDevice();
				if (IsClientRequestComplete(deviceRequest.ClientRequest) && MarkClientRequestCompleted(deviceRequest.ClientRequest))
				{
					log.DebugFormat("ClientRequest complete.  RequestId={0}", deviceRequest.ClientRequest.RequestId);
					deviceRequest.ClientRequest.McoDevicesRequestInstance.DevicesRequestHandler.OnClientRequestCompleted(deviceRequest.ClientRequest.RequestId, deviceRequest.ClientRequest.ClientResponse);
				}
			}
			else
			{
				if(EapLog.PipelineLog.IsDebugEnabled)
				{
					// The XML output document is built only when pipeline debug logging is
					// enabled.
					deviceRequest.UpdateXmlOutputDoc();
				}
		
				DeviceRequestCompletedEventArgs deviceEventArgs = new DeviceRequestCompletedEventArgs(deviceRequest.ClientRequest.RequestId, deviceRequest.RequestId);
				if (DeviceRequestCompleted != null)
				{
					DeviceRequestCompleted(this, deviceEventArgs);
					log.Debug("DeviceRequestCompleted event fired for device: " + deviceRequest.Access.Address);
				}
		
				// Releases at most one queued device, which may belong to another client request.
				ProcessNextDelayedDevice();
		
				// Devices of the same request that finish concurrently can each see the request
				// complete; only the first to mark it raises ClientRequestCompleted.
				if (IsClientRequestComplete(deviceRequest.ClientRequest) && MarkClientRequestCompleted(deviceRequest.ClientRequest))
				{
					log.DebugFormat("ClientRequest complete.  RequestId={0}", deviceRequest.ClientRequest.RequestId);
					ClientRequestCompletedEventArgs args = new ClientRequestCompletedEventArgs(deviceRequest.ClientRequest.RequestId);
					if (ClientRequestCompleted != null)
					{
						ClientRequestCompleted(this, args);
						log.DebugFormat("ClientRequestCompleted event fired for device: {0} ClientRequestId: {1}", deviceRequest.Access.Address, deviceRequest.ClientRequest.RequestId);
					}
				}
			}
		}


		/// <summary>
		/// Completion is checked in two stages: any queued device for this request means it is not
		/// complete; otherwise every registered device response must have status Complete. A
		/// request with no devices and nothing queued counts as complete.
		/// </summary>
		private bool IsClientRequestComplete(ClientRequest clientRequest) // one ClientRequest : many DeviceRequest
		{
			bool complete = true;

			log.Verbose("EapDeviceManager.IsClientRequestComplete acquiring delayedDevicesLock for " + clientRequest.RequestId);
			lock (delayedDevicesLock)
			{
				log.Verbose("EapDeviceManager.IsClientRequestComplete acquired delayedDevicesLock for " + clientRequest.RequestId);

				// are queued (delayed) devices for the same ClientRequest?
				foreach (DelayedDevice delayedDevice in delayedDevices)
				{
					if (delayedDevice.ClientRequest.Equals(clientRequest))
					{
						complete = false;
						break;
					}
				}
			}

			log.Verbose("EapDeviceManager.IsClientRequestComplete release delayedDevicesLock for " + clientRequest.RequestId);

			// only check the device responses if no delayed device is still queued for this request.
			if (complete)
			{
				// A device is moved from the queue into DeviceResponses while delayedDevicesLock
				// is held, so it cannot be missed by both checks.
				foreach (DeviceResponse deviceResponse in clientRequest.ClientResponse.DeviceResponses)
				{
					if (deviceResponse.Status != DeviceRequestStatus.Complete)
					{
						complete = false;
						break;
					}
				}
			}

			return complete;
		}

		private bool IsClientRequestRegistered(Guid requestId)
		{
			lock (clientRequestsLock)
			{
				return clientRequests.ContainsKey(requestId);
			}
		}

		/// <summary>
		/// Test-and-add under one lock: the first caller for a request gets true and later callers
		/// get false.
		/// </summary>
		private bool MarkClientRequestCompleted(ClientRequest clientRequest)
		{
			lock (completedClientRequestsLock)
			{
				object marker;
				if (completedClientRequests.TryGetValue(clientRequest, out marker))
				{
					return false;
				}
				completedClientRequests.Add(clientRequest, new object());
				return true;
			}
		}

		private void AddClientRequest(ClientRequest clientRequest)
		{
			log.Verbose("EapDeviceManager.AddClientRequest acquiring clientRequestsLock for " + clientRequest.RequestId);
			lock (clientRequestsLock)
			{
				log.Verbose("EapDeviceManager.AddClientRequest acquired clientRequestsLock for " + clientRequest.RequestId);
				clientRequests.Add(clientRequest.RequestId, clientRequest);
				// Lock order is clientRequestsLock, then completedClientRequestsLock. Clearing the
				// marker lets a resubmitted ClientRequest object report completion again.
				lock (completedClientRequestsLock)
				{
					completedClientRequests.Remove(clientRequest);
				}
			}

			log.Verbose("EapDeviceManager.AddClientRequest releasing clientRequestsLock for " + clientRequest.RequestId);
		}

		private ClientRequest RemoveClientRequest(Guid clientRequestId)
		{
			log.Verbose("EapDeviceManager.RemoveClientRequest acquiring clientRequestsLock for " + clientRequestId);

			ClientRequest clientRequest;
			lock (clientRequestsLock)
			{
				log.Verbose("EapDeviceManager.RemoveClientRequest acquired clientRequestsLock for " + clientRequestId);

				if (clientRequests.TryGetValue(clientRequestId, out clientRequest))
				{
					// Lock order is clientRequestsLock, then deviceRequestsLock, and every device
					// request created for this client request is unregistered with it. Returns
					// null when the id is not registered.
					foreach (DeviceResponse deviceResponse in clientRequest.ClientResponse.DeviceResponses)
					{
						RemoveDeviceRequest(deviceResponse.DeviceRequest.RequestId);
					}

					clientRequests.Remove(clientRequestId);
				}
			}

			log.Verbose("EapDeviceManager.RemoveClientRequest released clientRequestsLock for " + clientRequestId);

			return clientRequest;
		}

		private void AddDeviceRequest(DeviceRequest deviceRequest)
		{
			log.Verbose("EapDeviceManager.AddDeviceRequest acquiring deviceRequestsLock for " + deviceRequest.RequestId);

			lock (deviceRequestsLock)
			{
				log.Verbose("EapDeviceManager.AddDeviceRequest acquired deviceRequestsLock for " + deviceRequest.RequestId);
				// Throws ArgumentException on a duplicate RequestId.
				deviceRequests.Add(deviceRequest.RequestId, deviceRequest);
			}

			log.Verbose("EapDeviceManager.AddDeviceRequest released deviceRequestsLock for " + deviceRequest.RequestId);
		}

		private DeviceRequest RemoveDeviceRequest(Guid deviceRequestId)
		{
			log.Verbose("EapDeviceManager.RemoveDeviceRequest acquiring deviceRequestsLock for " + deviceRequestId);

			DeviceRequest deviceRequest;
			lock (deviceRequestsLock)
			{
				log.Verbose("EapDeviceManager.RemoveDeviceRequest acquired deviceRequestsLock for " + deviceRequestId);
				// Returns null when the id is absent, for example after an earlier retrieval.
				if (deviceRequests.TryGetValue(deviceRequestId, out deviceRequest))
				{
					deviceRequests.Remove(deviceRequestId);
				}
			}

			log.Verbose("EapDeviceManager.RemoveDeviceRequest released deviceRequestsLock for " + deviceRequestId);
			return deviceRequest;
		}

		private void AddDelayedDevice(DeviceAccess deviceAccess, ClientRequest clientRequest)
		{
			log.Verbose("EapDeviceManager.AddDelayedDevice acquiring delayedDevicesLock for " + clientRequest.RequestId);
			lock (delayedDevicesLock)
			{
				log.Verbose("EapDeviceManager.AddDelayedDevice acquired delayedDevicesLock for " + clientRequest.RequestId);
				// The queue time is recorded so ProcessNextDelayedDevice can log how long the
				// device waited. SubmitRequest already holds this lock when calling here, and the
				// nested lock is reentrant.
				var delayedDevice = new DelayedDevice(deviceAccess, clientRequest) { Queued = DateTime.UtcNow };
				delayedDevices.Enqueue(delayedDevice);
				log.DebugFormat("EapDeviceManager.AddDelayedDevice added to a device delay queue (maxThreadCount reached) address {0} clientRequest {1}", deviceAccess.Address, clientRequest.RequestId);
				log.DebugFormat("EapDeviceManager.AddDelayedDevice delayed device queue size: {0}", delayedDevices.Count);
				EapLog.EapDatPerformanceLog.Info(String.Format("Delayed device queue size {0} devices", delayedDevices.Count));
			}

			log.Verbose("EapDeviceManager.AddDelayedDevice released delayedDevicesLock for " + clientRequest.RequestId);
		}

		private void ProcessNextDelayedDevice()
		{
			log.Verbose("EapDeviceManager.ProcessNextDelayedDevice acquiring delayedDevicesLock to retrieve the next delayed device");

			lock (delayedDevicesLock)
			{
				log.Verbose("EapDeviceManager.ProcessNextDelayedDevice acquired delayedDevicesLock to retrieve the next delayed device");

				// Dequeues at most one device per call and submits it without checking
				// IsThreadAvailable. An empty queue does nothing.
				if (delayedDevices.Count > 0)
				{
					DelayedDevice delayedDevice = delayedDevices.Dequeue();
					if (delayedDevice.Queued != null)
					{
						// Example: queued at 10:00:00.0 and dequeued at 10:00:03.5 logs "Device
						// delayed 3.5 seconds".
						EapLog.EapDatPerformanceLog.Info(String.Format("Device delayed {0} seconds", (DateTime.UtcNow - (DateTime)delayedDevice.Queued).TotalSeconds));
					}

					log.DebugFormat("EapDeviceManager.ProcessNextDelayedDevice found a delayed device for client request {0}", delayedDevice.ClientRequest.RequestId);

					SubmitDeviceRequest(delayedDevice.ClientRequest, delayedDevice.DeviceAccess);

					log.DebugFormat("EapDeviceManager.ProcessNextDelayedDevice  Delayed queue size: {0}", delayedDevices.Count);
				}
			}

			log.Verbose("EapDeviceManager.ProcessNextDelayedDevice released delayedDevicesLock to retrieve the next delayed device");
		}

		private void SubmitDeviceRequest(ClientRequest clientRequest, DeviceAccess device)
		{
			// The device request is registered and its response added to the client response
			// before ThreadManager starts it, so completion handling and IsClientRequestComplete
			// can find both.
			DeviceRequest deviceRequest = new DeviceRequest(device, clientRequest);
			AddDeviceRequest(deviceRequest);
			clientRequest.ClientResponse.AddDeviceResponse(deviceRequest.DeviceResponse);
			deviceRequest.Queued = DateTime.UtcNow;
			ThreadManager.Instance.SubmitRequest(deviceRequest);
		}

		public void FireDeviceIndication(DeviceIndicationEventArgs eventArgs)
		{
			// Handlers run synchronously on the caller's thread; with no subscribers the call does
			// nothing.
			if (DeviceIndication != null)
			{
				DeviceIndication(this, eventArgs);
				log.Debug("DeviceIndication event fired.");
			}
		}
		
		public static string GetCompositeKey(string key1, string key2)
		{
			const string delimiter = "_";
			// Example: "a" and "b" give "a_b". Keys that contain underscores can give the same
			// result, such as ("a_b", "c") and ("a", "b_c").
			string compositeKey = key1 + delimiter + key2;
			
			return compositeKey;
		}
	}

	/// <summary>
	/// Pairs a device with its client request while it waits for a thread; Queued is set by
	/// AddDelayedDevice.
	/// </summary>
	internal class DelayedDevice
	{
		DeviceAccess deviceAccess;
		ClientRequest clientRequest;

		public DelayedDevice(DeviceAccess access, ClientRequest request)
		{
			deviceAccess = access;
			clientRequest = request;
		}

		public DeviceAccess DeviceAccess
		{
			get { return deviceAccess; }
		}

		public ClientRequest ClientRequest
		{
			get { return clientRequest; }
		}
		internal DateTime? Queued { get; set; }
	}
	
	public class ClientRequestCompletedEventArgs : EventArgs
	{
		private Guid clientRequestId;

		public ClientRequestCompletedEventArgs(Guid requestId)
		{
			clientRequestId = requestId;
		}

		public Guid RequestId
		{
			get { return clientRequestId; }
		}
	}

	/// <summary>
	/// Carries both ids so a handler can call GetRequestedDeviceData for the device or match it to
	/// its client request.
	/// </summary>
	public class DeviceRequestCompletedEventArgs : EventArgs
	{
		private Guid clientReqId;
		private Guid deviceReqId;

		public DeviceRequestCompletedEventArgs(Guid clientRequestId, Guid deviceRequestId)
		{
			this.clientReqId = clientRequestId;
			this.deviceReqId = deviceRequestId;
		}

		public Guid ClientRequestId
		{
			get { return clientReqId; }
		}

		public Guid DeviceRequestId
		{
			get { return deviceReqId; }
		}
	}
	
	public class DeviceIndicationEventArgs : EventArgs
	{
		private IPAddress ipAddr;
		private string xmlPackage;

		public DeviceIndicationEventArgs(IPAddress deviceIPAddress, string eventPayload)
		{
			this.ipAddr = deviceIPAddress;
			this.xmlPackage = eventPayload;
		}

		public IPAddress DeviceAddress
		{
			get { return ipAddr; }
		}

		public string XmlEventPayload
		{
			get { return xmlPackage; }
		}

	}

	/// <summary>
	/// Wraps a System.Net PingReply behind ISystemNetPingReply, exposing only its Status.
	/// </summary>
	internal class SystemNetPingReply : ISystemNetPingReply
	{
		private readonly System.Net.NetworkInformation.PingReply _reply;

		public SystemNetPingReply(System.Net.NetworkInformation.PingReply internalReply)
		{
			_reply = internalReply;
		}

		public System.Net.NetworkInformation.IPStatus Status => _reply.Status;
	}

	internal class SystemNetPing : ISystemNetPing
	{
		/// <summary>
		/// Sends one synchronous ping using the Ping class's default timeout; the Ping object is
		/// disposed once the reply is wrapped.
		/// </summary>
		public ISystemNetPingReply Send(string address)
		{
			using (var pinger = new System.Net.NetworkInformation.Ping())
			{
				return new SystemNetPingReply(pinger.Send(address));
			}
		}
	}
}
