/*
 * Receives events as SOAP messages through a hosted WCF service and passes them to the base work
 * loop through a queue. WCF calls EventSink.DeviceEvent on its own threads. Each call turns the
 * message into an EventInfo, enqueues it under a lock on the queue and signals EnqueueTrigger.
 * GetEventInfo, running in the work loop, waits on that trigger or the shutdown trigger and
 * dequeues one item per call. Register starts the work loop and then opens the service; Unregister
 * clears the registrations, signals shutdown and closes the service.
 */
using System;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Collections.Generic;

using System.Linq;

namespace EapNetworkLib
{
    public class WsEventTrapper : EventTrapper
    {
        /// EventSink service - this is WCF service configured to subscribe WS-Eventing message from any source address,
        /// and accept only application/xml with or without soap into the DeviceEvent entrypoint.
        [ServiceContract(Namespace = "http://www.hp.com/schemas/imaging/con/service/devicealerts/2009/06/16")]
        public interface IEventSink
        {
            // Message in and out: Mono's WCF dispatches an Action="*" operation only in this untyped form.
            [OperationContract(Action = "*", ReplyAction = "*")]
            Message DeviceEvent(Message message);
        }

        [ServiceBehavior(AddressFilterMode = AddressFilterMode.Any)]
        [XmlSerializerFormat]
        public class EventSink : WsEventTrapper.IEventSink
        {
            public EventSink()
            {
            }
            /// <summary>
            /// Stores the message body as an XElement under "DeviceEvent", the same text as
            /// ContentKey, so the base loop's logging finds it. The source address is parsed from
            /// the remote endpoint property.
            /// </summary>
            public Message DeviceEvent(Message message)
            {
                Log.Debug("WsEventSink: DeviceEvent called");
                var retVal = new EventInfo();

                var address = (RemoteEndpointMessageProperty)message.Properties[RemoteEndpointMessageProperty.Name];
                retVal.Source = IPAddress.Parse(address.Address);
                retVal.List.Add("DeviceEvent", message.GetBody<XElement>());

                Log.DebugFormat("WsEventSink: Received message from {0}: {1}", retVal.Source, retVal.List["DeviceEvent"]);

                // Instance is the singleton, so every WCF call feeds the one queue that
                // GetEventInfo drains.
                lock (Instance.EventMessageQueue)
                {
                    Log.Debug("WsEventSink: Enqueuing EventInfo to the message queue");
                    Instance.EventMessageQueue.Enqueue(retVal);

                    Log.DebugFormat("WsEventSink: Notify message queue consumer of enqueue event, message queue size: {0}", Instance.EventMessageQueue.Count);
                    Instance.EnqueueTrigger.Set();
                }

                // The reply action is the request action plus "Response", and the body is a
                // ResponseMessage serialized with the XmlSerializer.
                return TypedMessageConverter.Create(typeof(ResponseMessage), message.Headers.Action + "Response", new XmlSerializerFormatAttribute())
                    .ToMessage(new ResponseMessage("WsEventSink: Message processed"), message.Version);
            }
        }
        // define message wrappers for serialization. Needed since we cannot pass MessageBodyMember wrapped string and int.
        [MessageContract]
        public class ResponseMessage
        {
            private string response;
            public ResponseMessage(string message)
            {
                response = message;
            }

            [MessageBodyMember(Name = "Response")]
            public string Response
            {
                get { return response; }
                set { response = value; }
            }
        }

        /// <summary>
        /// Filled by EventSink on WCF threads and drained by GetEventInfo; every access locks the
        /// queue itself.
        /// </summary>
        private Queue<EventInfo> messageQueue;
        public Queue<EventInfo> EventMessageQueue
        {
            get { return messageQueue; }
        }
        /// <summary>
        /// Signalled after each enqueue; as an AutoResetEvent it releases one waiter and then
        /// resets itself.
        /// </summary>
        private AutoResetEvent enqueueTrigger;
        public AutoResetEvent EnqueueTrigger
        {
            get { return enqueueTrigger; }
        }

        private static readonly WsEventTrapper singletonInstance = new WsEventTrapper();

        public static WsEventTrapper Instance
        {
            get { return singletonInstance; }
        }
        private WsEventTrapper()
        {
            messageQueue = new Queue<EventInfo>();
            enqueueTrigger = new AutoResetEvent(false);
            // Pushed above the shutdown trigger, so the handle array built from the stack is {
            // enqueueTrigger, shutdownTrigger }.
            triggers.Push(enqueueTrigger);
        }

        ServiceHost service;

        public override EventInfo GetEventInfo()
        {
            EventInfo retVal = null;

            var handles = triggers.Cast<WaitHandle>().ToArray();
            Log.Debug("WsEventSink: GetEventInfo - Blocking waiting for an EventInfo to be added to the message queue");
            // When both handles are signalled, WaitAny returns the lowest index, so enqueueTrigger
            // wins. Queued events are then taken before a pending shutdown, which stays set for a
            // later wait.
            var index = WaitHandle.WaitAny(handles);
            if (handles[index] == (object)shutdownTrigger)
            {
                Log.Debug("WsEventSink: GetEventInfo - Shutdown request received");
                return null;
            }

            // Several enqueues can collapse into one signal of the AutoResetEvent, so each wake-up
            // takes one item and raises the signal again while items remain. An empty queue gives null, which ends the work loop.
            lock (EventMessageQueue)
            {
                if (EventMessageQueue.Count > 0)
                {
                    Log.DebugFormat("WsEventSink: GetEventInfo - Dequeue EventInfo, queue size before dequeue: {0}",
                        EventMessageQueue.Count);

                    retVal = EventMessageQueue.Dequeue();
                    if (EventMessageQueue.Count > 0)
                    {
                        EnqueueTrigger.Set();
                    }
                }
                else
                {
                    EnqueueTrigger.Reset();
                }
            }
            Log.Debug("WsEventSink: GetEventInfo - exiting");
            return retVal;
        }

        /// <summary>
        /// The base registration comes first and starts the work loop. The WSHttpBinding without
        /// security is copied into a CustomBinding so that its text encoder can be switched to SOAP
        /// 1.2 with WS-Addressing August 2004.
        /// </summary>
        public void Register(IPAddress host, EventNotify notify, string serviceUri)
        {
            Log.DebugFormat("WsEventSink: Register host{0} with uri {1}", host, serviceUri);
            Register(host, notify);

            service = new ServiceHost(typeof(EventSink));

            var wsb = new WSHttpBinding(SecurityMode.None);

            var binding = new CustomBinding(wsb);

            binding.Elements.Find<TextMessageEncodingBindingElement>().MessageVersion =
                MessageVersion.CreateVersion(EnvelopeVersion.Soap12, AddressingVersion.WSAddressingAugust2004);

            service.AddServiceEndpoint(typeof(IEventSink), binding, serviceUri);
            var endpoints = service.Description.Endpoints;
            endpoints.Find(new Uri(serviceUri));
            service.Open();
            Log.Debug("WsEventSink: service established");
        }

        /// <summary>
        /// Signalling shutdown makes the waiting GetEventInfo return null, which ends the work
        /// loop; the service is closed after that.
        /// </summary>
        new public void Unregister()
        {
            Log.Debug("WsEventSink: Unregistering...");
            base.Unregister();

            Log.Debug("WsEventSink: Unregistering...");
            ShutdownTrigger.Set();
            
            Log.Debug("WsEventSink: Closing WCF service...");
            service.Close();
        }


    }
}
