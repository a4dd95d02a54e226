namespace IXVEVO.NordaVo.MC.Client.CommunicationManagerContractForServerCallbackTrayPipes.CommunicationManagerImplementations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using IXVEVO.NordaVo.ManagementConsole.ExceptionAndLogging;
    using IXVEVO.NordaVo.MC.Client.CommunicationManagerContractForServerCallbackTrayPipes.ServiceContracts;

    /// <summary>
    /// Software-only installs: hosts IClientPipes at net.pipe://localhost/ServerCallBackPipe. Each
    /// tray opens it and sends ClientCallbackHeartBeat with its name; the tray's callback channel is
    /// kept under that name, and the communication manager sends the trays' messages through it.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.Single)]
    public sealed class CommunicationManagerCallBack : IClientPipes
    {
        private static volatile CommunicationManagerCallBack instance;

        private static object syncRootForCommunicationManagerCallBackInstance = new object();

        /// <summary>
        /// Callback channel of each tray, by the name it gave.
        /// </summary>
        private readonly Dictionary<string, IServerToClientMessagesServiceContractCallBack> clients = new Dictionary<string, IServerToClientMessagesServiceContractCallBack>();

        private ServiceHost callBackHost = null;

        private delegate void OpenPipeDelegate();

        private CommunicationManagerCallBack()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Begin::CommunicationManagerCallBack:CommunicationManagerCallBack()");
                this.callBackHost = new ServiceHost(this);
                new OpenPipeDelegate(this.OpenPipe).BeginInvoke(null, null);
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "End::CommunicationManagerCallBack:CommunicationManagerCallBack()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::CommunicationManagerCallBack:CommunicationManagerCallBack():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
            }
        }

        public static CommunicationManagerCallBack CommunicationManagerCallBackInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRootForCommunicationManagerCallBackInstance)
                    {
                        if (instance == null)
                        {
                            instance = new CommunicationManagerCallBack();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// A tray announces itself; its callback channel replaces the one it had before.
        /// </summary>
        public void ClientCallbackHeartBeat(string clientName)
        {
            NordaVoExceptionAndLogger.Log(NordavoLogCategory.INFO, "CommunicationManagerCallBack:ClientCallbackHeartBeat(): " + clientName);
            IServerToClientMessagesServiceContractCallBack callBack = OperationContext.Current.GetCallbackChannel<IServerToClientMessagesServiceContractCallBack>();
            lock (this.clients)
            {
                this.clients[clientName] = callBack;
            }
        }

        /// <summary>
        /// Sends a message to every tray that announced itself; a tray whose channel fails is dropped.
        /// </summary>
        public void SendToClients(Action<IServerToClientMessagesServiceContractCallBack> send)
        {
            KeyValuePair<string, IServerToClientMessagesServiceContractCallBack>[] targets;
            lock (this.clients)
            {
                targets = this.clients.ToArray();
            }

            foreach (KeyValuePair<string, IServerToClientMessagesServiceContractCallBack> client in targets)
            {
                try
                {
                    send(client.Value);
                }
                catch (Exception ex)
                {
                    NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::CommunicationManagerCallBack:SendToClients(): " + client.Key + ": " + ex.Message);
                    lock (this.clients)
                    {
                        this.clients.Remove(client.Key);
                    }
                }
            }
        }

        private void OpenPipe()
        {
            try
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "Begin::CommunicationManagerCallBack:OpenPipe()");
                this.callBackHost.AddServiceEndpoint(typeof(IClientPipes), new NetNamedPipeBinding(), "net.pipe://localhost/ServerCallBackPipe");
                this.callBackHost.Open();
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.TRACE, "End::CommunicationManagerCallBack:OpenPipe()");
            }
            catch (Exception ex)
            {
                NordaVoExceptionAndLogger.Log(NordavoLogCategory.ERROR, "Error::CommunicationManagerCallBack:OpenPipe():" + ex.Message);
                NordaVoExceptionAndLogger.HandleException(ex, NordaVoExceptionPolicy.LOG_AND_SUPPRESS);
            }
        }
    }
}
