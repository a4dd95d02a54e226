/*
 * Keeps a SignalR duplex connection between the management console and a cloud hub, and exposes it
 * through one lazily created shared instance. Creating the instance subscribes to connect and
 * disconnect notifications. If the registry marks the instance registered and a duplex flag is on,
 * it builds a HubConnection from the registry InstanceID and the DuplexUrl app setting, then
 * starts it on a separate thread. A failed start, or a close that StopConnection did not cause,
 * arms a retry timer whose ticks call StartDuplexThread until a start succeeds. Messages that the
 * hub pushes through SendMessage are republished as HPMessage notifications.
 */
using IXVEVO.NordaVo.ManagementConsole.Client.Common;
using IXVEVO.NordaVo.ManagementConsole.Client.Common.NotificationPayLoad;
using IXVEVO.NordaVo.ManagementConsole.Client.ConfigManager;
using IXVEVO.NordaVo.ManagementConsole.Client.NotificationManager;
using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
using Microsoft.AspNet.SignalR.Client;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;

namespace IXVEVO.NordaVo.ManagementConsole.Client.DuplexClient
{
    /// <summary>
    /// Singleton owning the hub connection, its proxy, a one-shot start thread and a retry timer,
    /// all shared by the notification, timer and SignalR callback threads.
    /// </summary>
    public class DuplexClient
    {
        #region private member variables

        /// <summary>
        /// Marked volatile so the double-checked lock in DuplexClientInstance never sees a
        /// reference to a half-built instance.
        /// </summary>
        private static volatile DuplexClient instance;
        private static object syncRootForDuplexClientInstance = new object();
        /// <summary>
        /// Null before CreateConnection succeeds and again after StopConnection, so the next
        /// StartDuplexThread builds a fresh connection from current registry and config values.
        /// </summary>
        private HubConnection hubConnection;
        private IHubProxy hubProxy;
        /// <summary>
        /// Stays empty until CreateConnection reads the registry, and SendMessageToServer sends
        /// nothing while it is empty.
        /// </summary>
        private String instanceId = string.Empty;
        /// <summary>
        /// Set just before a deliberate stop so HubConnectionClosed starts no retry, and cleared by
        /// StartConnection so later transient closes retry again.
        /// </summary>
        private bool stopConnection = false;
        /// <summary>
        /// A Thread object can be started only once, so StartDuplexThread clears this field when it
        /// finishes and StartConnection creates a new thread when the field is null.
        /// </summary>
        private Thread duplexThread;
        /// <summary>
        /// Retry timer whose Elapsed handler is attached in StartTimer and detached in StopTimer,
        /// so at most one TimerCallback is attached at a time.
        /// </summary>
        private System.Timers.Timer retryTimer = new System.Timers.Timer();
        #endregion private member variables

        #region private member functions

        /// <summary>
        /// Private constructor
        /// </summary>
        private DuplexClient()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::DuplexClient:DuplexClient()");

                // The thread is created before Initialize so that StartConnection(null) below has
                // a thread to start.
                duplexThread = new Thread(StartDuplexThread);
                // True only means the registration and duplex-flag checks passed. If
                // CreateConnection left hubConnection null, StartDuplexThread calls
                // CreateConnection again itself.
                if (Initialize())
                {
                    //Established connection to cloud
                    StartConnection(null);
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::DuplexClient:DuplexClient()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::DuplexClient:DuplexClient():Exception occurred while initializing the duplex connection");
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        /// <summary>
        /// This function starts thread to exchange messages between Managment console and cloud
        /// </summary>
        /// <param name="payload"></param>
        private void StartConnection(StringValuePayload payload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::DuplexClient:StartConnection()");
                // Cleared first so that any close after this restart is treated as transient and
                // retried.
                stopConnection = false;
                // Null or empty payloads, as from the constructor or a DuplexConnect notification
                // without text, start the connection on the dedicated thread. A payload with text
                // runs the start synchronously on the calling notification thread.
                if (payload == null || (payload != null && String.IsNullOrEmpty(payload.StringValue)))
                {
                    // StartDuplexThread sets the field to null when it ends, so a second connect
                    // notification needs a new Thread here.
                    if (duplexThread == null)
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient:StartConnection() : Thread is created and started");
                        duplexThread = new Thread(StartDuplexThread);
                    }
                    duplexThread.Start();
                }
                else
                {
                    StartDuplexThread();
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::DuplexClient:StartConnection()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::DuplexClient:StartConnection():Exception occurred while starting connection. " + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        /// <summary>
        /// This function stops connection
        /// </summary>
        /// <param name="payload"></param>
        private void StopConnection(StringValuePayload payload)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "Begin::DuplexClient:StopConnection()");
                // The timer is stopped first so that a pending retry tick cannot restart the
                // connection this method is closing.
                StopTimer();
                if (hubConnection != null)
                {
                    // Set before Stop so that the Closed event raised by stopping sees a
                    // deliberate stop and does not arm the retry timer.
                    stopConnection = true;
                    hubConnection.Stop();
                    // With the field null, HubConnectionClosed only logs. The next
                    // StartDuplexThread then creates a new connection and proxy instead of reusing
                    // the old one.
                    hubConnection = null;   //to cleanup in detail - connection
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "End::DuplexClient:StopConnection()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::DuplexClient:StopConnection():Exception occurred while stopping the connection. " + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        /// <summary>
        /// This function sends message to cloud
        /// </summary>
        /// <param name="message"></param>
        private void SendMessageToServer(string message)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::DuplexClient:SendMessageToServer()");
                // Invokes the hub method FromClient with the instance id and message and blocks
                // until the call completes. Task.Wait wraps a hub failure in an
                // AggregateException, which is logged and rethrown.
                if (!String.IsNullOrEmpty(instanceId))
                    hubProxy.Invoke("FromClient", instanceId, message).Wait();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::DuplexClient:SendMessageToServer()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::DuplexClient:SendMessageToServer():Exception occurred while sending message to server. " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// The function which is run using thread
        /// </summary>
        private void StartDuplexThread()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::DuplexClient:StartDuplexThread()");
                // Reached from the dedicated thread, from StartConnection with a payload, or from
                // each retry tick. An existing connection is reused, so a retry after a transient
                // close restarts the same HubConnection.
                if (hubConnection == null)
                {
                    CreateConnection();
                }
                // CreateConnection leaves the field null when the instance id or DuplexUrl is
                // empty, and that case is only logged, without arming the timer.
                if (hubConnection != null)
                {
                    if (hubConnection.ConnectionId == null)
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient:StartDuplexThread()-Connection id is null.");
                    }
                    // Blocks this thread until the SignalR handshake finishes; a failed handshake
                    // surfaces as an exception and goes to the catch below.
                    hubConnection.Start().Wait();

                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient:StartDuplexThread()-Connection id:" + isValidMessage(hubConnection.ConnectionId));

                    // A successful start ends any retry cycle, so the timer stops after the first
                    // tick that connects.
                    StopTimer();
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient:StartDuplexThread()::hubconnection is null so not started the duplex connection.");
                }

                //clean the thread since it is completed
                if (duplexThread != null)
                    duplexThread = null;
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::DuplexClient:StartDuplexThread()");
            }
            catch (Exception ex)
            {
                // Failures are logged and never rethrown, so a thread or timer tick that calls
                // this method does not fault. Instead, the retry timer is armed again.
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::DuplexClient:StartDuplexThread():Exception occurred while starting connection. " + ex.Message);
                //clean the thread since it is completed
                if (duplexThread != null)
                    duplexThread = null;
                // Failures are not rethrown here. They start the retry timer, which calls this
                // method again after each interval until a start succeeds or a disconnect stops it.
                StartTimer();
            }
        }

        /// <summary>
        /// This function initializes the duplex connection
        /// </summary>
        private bool Initialize()
        {
            bool isConnectionEstablished = false;
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::DuplexClient:Initialize()");
                // Subscribing happens before the registration check, so an unregistered instance
                // can still be connected later by a DuplexConnect notification.
                Subscribe();
                // Only the exact registry value "Y" counts as registered; any other value, empty
                // included, skips connection setup.
                if (RegistryClass.RegClassInstance.GetRegistryFieldValue("Registered") == "Y")
                {
                    // Either the internal or the external duplex flag is enough to build the
                    // connection.
                    if (ConfigurationManager.ConfigurationManagerInstance.ServerConfig.IsInternalDuplexEnabled || ConfigurationManager.ConfigurationManagerInstance.ServerConfig.IsExternalDuplexEnabled)
                    {
                        CreateConnection();
                        isConnectionEstablished = true;
                    }
                }
                if (!isConnectionEstablished)
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient:Initialize()::Instance is not registered or duplex flags are turned off, so duplex connection is not established.");
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::DuplexClient:Initialize()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::DuplexClient:Initialize():Exception occurred while initialzing the duplex connection. " + ex.Message);
                throw ex;
            }
            return isConnectionEstablished;
        }

        /// <summary>
        /// This function creates connection between Managment console and cloud
        /// </summary>
        private void CreateConnection()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "Begin::DuplexClient:CreateConnection()");

                // The registry InstanceID is both sent to the hub as the instanceid query string
                // and used as the first argument of FromClient calls.
                instanceId = RegistryClass.RegClassInstance.GetRegistryFieldValue("InstanceID");

                if (!String.IsNullOrEmpty(instanceId))
                {
                    Dictionary<string, string> queryStrings = new Dictionary<string, string>();
                    queryStrings.Add("instanceid", instanceId);
                    //Get Duplex Url from appconfig file
                    string duplex_url = System.Configuration.ConfigurationManager.AppSettings["DuplexUrl"];
                    // Without a URL no connection is built, and hubConnection keeps its previous
                    // value, which is null on every path that calls this method.
                    if (!String.IsNullOrEmpty(duplex_url))
                    {
                        //Create hub connection
                        hubConnection = new HubConnection(duplex_url, queryStrings);
                        // The hub proxy and its SendMessage handler are set up before
                        // StartDuplexThread calls Start, since the SignalR client needs proxies in
                        // place before the connection starts.
                        hubProxy = hubConnection.CreateHubProxy("MgtSMCHub");
                        /***Register for events***/
                        hubConnection.Received += HubConnectionReceived;
                        hubConnection.Reconnected += HubConnectionReconnected;
                        hubConnection.Reconnecting += HubConnectionReconnecting;
                        hubConnection.Error += HubConnectionError;
                        hubConnection.ConnectionSlow += HubConnectionConnectionSlow;
                        hubConnection.Closed += HubConnectionClosed;

                        var cloudProxyInfo = new CloudProxyInfo(); //take proxy info and apply to the proxy connection
                        // Routes the connection through the web proxy that CloudProxyInfo
                        // supplies.
                        hubConnection.Proxy = cloudProxyInfo.WebProxy;

                        if (hubProxy != null)
                        {
                            // Each time the hub calls SendMessage on this client, the text is
                            // passed to SendMessage below and republished locally.
                            hubProxy.On<string>("SendMessage", (message) => { SendMessage(message); });   //subscribing to remot event
                        }
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "DuplexClient:CreateConnection():duplex url is empty or null");
                    }
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "DuplexClient:CreateConnection():instance id is empty or null");
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "End::DuplexClient:CreateConnection()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::DuplexClient:CreateConnection():Exception occurred while creating connection." + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// This function subscribes for notifications gets generated when registration/deregistration happens
        /// </summary>
        private void Subscribe()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::DuplexClient:Subscribe()");
                // The handler is unsubscribed first so that a second subscription for the same
                // handler is not added. The filter lambdas let StartConnection handle only
                // DuplexConnect payloads and StopConnection only DuplexDisConnect payloads.
                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(StartConnection);
                //Subscribe
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(StartConnection,
                    Microsoft.Practices.Prism.Events.ThreadOption.BackgroundThread, false,
                    (stringPayload) => { return stringPayload.StringPayloadEnum == StringValuePayloadEnum.DuplexConnect; });

                NotificationManager.NotificationManager.NotificationManagerInstance.Unsubscribe<StringValuePayload>(StopConnection);
                //Subscribe
                NotificationManager.NotificationManager.NotificationManagerInstance.Subscribe<StringValuePayload>(StopConnection,
                    Microsoft.Practices.Prism.Events.ThreadOption.BackgroundThread, false,
                    (stringPayload) => { return stringPayload.StringPayloadEnum == StringValuePayloadEnum.DuplexDisConnect; });
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::DuplexClient:Subscribe()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::DuplexClient:Subscribe():Exception occurred while subscribing duplex." + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// This function sends received message to managment console
        /// </summary>
        /// <param name="message"></param>
        private void SendMessage(string message)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::DuplexClient:SendMessage()");
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient:SendMessage():Message =" + message);
                // Runs on the SignalR callback thread. The hub text is wrapped as an HPMessage
                // payload for console subscribers.
                StringValuePayload stringValuePayload = new StringValuePayload();
                stringValuePayload.StringPayloadEnum = StringValuePayloadEnum.HPMessage;
                stringValuePayload.StringValue = message;
                NotificationManager.NotificationManager.NotificationManagerInstance.Publish(stringValuePayload);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::DuplexClient:SendMessage()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::DuplexClient::SendMessage():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        /// <summary>
        /// This function stops timer
        /// </summary>
        private void StopTimer()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::DuplexClient:StopTimer()");
                // When the timer is not enabled, nothing is detached. That matches StartTimer,
                // which always attaches the handler and enables the timer together.
                if (retryTimer.Enabled)
                {
                    // Detaching the handler here is what keeps handlers from stacking. Without it,
                    // two failed starts would attach TimerCallback twice and each tick would run
                    // StartDuplexThread twice.
                    retryTimer.Elapsed -= TimerCallback;
                    retryTimer.Stop();
                    retryTimer.Enabled = false;
                }
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::DuplexClient:StopTimer()");
            }
            catch (Exception)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Exception::DuplexClient:StopTimer():Exception occurred while stopping the timer");
                throw;
            }
        }

        /// <summary>
        /// This function starts timer
        /// </summary>
        private void StartTimer()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "Begin::DuplexClient:StartTimer()");
                //Before starting timer,stop the timer if it is already active
                StopTimer();

                // DuplexRetryTime is read in milliseconds, so a value of 30000 retries every 30
                // seconds. A missing setting converts to 0, which the Interval setter rejects with
                // an ArgumentException that the catch below handles.
                retryTimer.Interval = Convert.ToDouble(System.Configuration.ConfigurationManager.AppSettings["DuplexRetryTime"]);
                retryTimer.Elapsed += TimerCallback;
                retryTimer.Enabled = true;
                // The timer fires every interval on a thread-pool thread until StopTimer is called
                // after a successful start or at a disconnect.
                retryTimer.Start();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "End::DuplexClient:StartTimer()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::DuplexClient::StartTimer():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        /// <summary>
        /// This is timer call back function, it will starts connection between Management console and the cloud
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerCallback(object sender, ElapsedEventArgs e)
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient:TimerCallback()");
                // StartDuplexThread catches its own failures and re-arms this timer, so each
                // failed tick restarts the interval count.
                StartDuplexThread();
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::DuplexClient:TimerCallback():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        #region hub connection events

        private void HubConnectionClosed()
        {
            try
            {
                if (hubConnection != null)
                {
                    // A close that StopConnection did not request, such as SignalR giving up on
                    // reconnecting, hands recovery to the retry timer.
                    if (!stopConnection)
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient::HubConnectionClosed(): Due to transiant error connection closed." +
                       "New State:" + hubConnection.State.ToString() + " " + hubConnection.ConnectionId +
                       ". Starting timer.");
                        StartTimer();
                    }
                    else
                    {
                        NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient::HubConnectionClosed():Due to user action(ex.could be deregistered) or flags could be turned off.");
                    }

                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient::HubConnectionClosed():hubConnection is null already.");
                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::DuplexClient:HubConnectionClosed()::" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }

        }

        /// <summary>
        /// Logs the current state and connection id with line breaks replaced. The Received event
        /// supplies a string, so it binds to the overload that takes the message.
        /// </summary>
        private void HubConnectionReceived()
        {
            try
            {
                if (hubConnection != null)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "DuplexClient::HubConnectionReceived():New State:" + isValidMessage(hubConnection.State.ToString()) + " " + isValidMessage(hubConnection.ConnectionId));
                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::DuplexClient:HubConnectionReceived()::" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        private void HubConnectionConnectionSlow()
        {
            try
            {
                if (hubConnection != null)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient::HubConnectionConnectionSlow():New State:" + isValidMessage(hubConnection.State.ToString()) + " " + isValidMessage(hubConnection.ConnectionId));
                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::DuplexClient:HubConnectionConnectionSlow()::" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        /// <summary>
        /// Logs the error together with the connection state. The outer message and one level of
        /// inner message are joined with no separator, so "A" and "B" become "AB".
        /// </summary>
        private void HubConnectionError(Exception obj)
        {
            try
            {
                if (hubConnection != null)
                {
                    string errorMessage = string.Empty;
                    if (obj != null)
                    {
                        errorMessage = obj.Message;
                        if (obj.InnerException != null)
                            errorMessage = errorMessage + (obj.InnerException.Message ?? string.Empty);
                    }


                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "DuplexClient::HubConnectionError():New State:" +
                        isValidMessage(hubConnection.State.ToString()) + " " + isValidMessage(hubConnection.ConnectionId) +
                        "Error message: " + errorMessage);
                }
                else
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient::HubConnectionError():hubConnection is null already.");
                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::DuplexClient:HubConnectionError()::" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        /// <summary>
        /// The log shows the state read from hubConnection rather than the values carried in the
        /// StateChange argument.
        /// </summary>
        private void HubConnectionStateChanged(StateChange obj)
        {
            try
            {
                if (hubConnection != null)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "DuplexClient::HubConnectionStateChanged():New State:" + hubConnection.State.ToString() + " " + hubConnection.ConnectionId);
                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::DuplexClient:HubConnectionStateChanged()::" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        /// <summary>
        /// Reconnecting, Reconnected and ConnectionSlow are only logged. SignalR retries the
        /// transport itself, and this class arms its own timer only when Closed fires.
        /// </summary>
        private void HubConnectionReconnecting()
        {
            try
            {
                if (hubConnection != null)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient::HubConnectionReconnecting():New State:" + hubConnection.State.ToString() + " " + hubConnection.ConnectionId);

                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::DuplexClient:HubConnectionReconnecting()::" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        private void HubConnectionReconnected()
        {
            try
            {
                if (hubConnection != null)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient::HubConnectionReconnected():New State:" + hubConnection.State.ToString() + " " + hubConnection.ConnectionId);
                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::DuplexClient:HubConnectionReconnected()::" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        /// <summary>
        /// Logs the received text with the connection state, without replacing line breaks in the
        /// message.
        /// </summary>
        private void HubConnectionReceived(string obj)
        {
            try
            {
                if (hubConnection != null)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.General, "DuplexClient::HubConnectionReceived():New State:" + hubConnection.State.ToString() + " " + hubConnection.ConnectionId + " " + obj);
                }
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::DuplexClient:HubConnectionReceived()::" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.NotifyRethrow);
            }
        }

        #endregion hub connection events

        /// <summary>
        /// this function takes userinput as parameter and removes new lines 
        /// </summary>
        /// <param name="userInput"></param>
        /// <returns></returns>
        public String isValidMessage(String userInput)
        {
            string returnString = "";

            try
            {
                // Null or empty input returns "". Otherwise each newline and carriage return
                // becomes an underscore, so "ab\r\ncd" becomes "ab__cd" and the log entry stays on
                // one line.
                if (!String.IsNullOrEmpty(userInput))
                {
                    returnString = userInput.Replace('\n', '_').Replace('\r', '_');
                }

                return returnString;
            }
            catch (Exception e)
            {
                returnString = "";
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.Error, "Error::Executer:isValidMessage():" + e.Message);
                return returnString;
            }
        }
        #endregion private member functions

        #region properties

        /// <summary>
        /// Creates instance of the class if instance not exist else returns the same instance
        /// </summary>
        public static DuplexClient DuplexClientInstance
        {
            get
            {
                // The unlocked check avoids taking the lock on every access after creation. The
                // check inside the lock stops two threads from both constructing an instance.
                if (instance == null)
                {
                    lock (syncRootForDuplexClientInstance)
                    {
                        if (instance == null)
                        {
                            //Creates a instance of duplex client and establishes duplex communinecation        
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient:DuplexClientInstance:Creating new DuplexClient Instance");
                            // The constructor subscribes and may start connecting. If it throws,
                            // instance stays null and the next access tries again.
                            instance = new DuplexClient();
                            NordaVoExceptionAndLogger.Log(NordavoLogCategory.Info, "DuplexClient:DuplexClientInstance:Created new DuplexClient Instance successfully");
                        }
                    }
                }
                return instance;
            }
        }

        #endregion properties
    }
}
