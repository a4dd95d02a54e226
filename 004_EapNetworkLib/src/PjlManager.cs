using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;

namespace EapNetworkLib
{
    public class PjlSetting : Setting
    {
        private string command;

        public PjlSetting(string command)
        {
            Command = command;
        }

        public PjlSetting(string command, string value)
            : this(command)
        {
            Value = value;
        }

        public string Command
        {
            get { return command; }
            set { command = value; }
        }

    }

    /// <summary>
    /// The PjlManager sends PJL commands to devices over a raw TCP connection and returns the device response.
    /// </summary>
    public class PjlManager : Manager
    {
        /// <summary>
        /// Each thread has its own client. Each request on a thread closes it and builds a new one, so
        /// creating a manager or starting a request ends any connection still open from an earlier one on that thread.
        /// </summary>
        [ThreadStatic]
        private static TcpClient client = null;
        public static int DefaultPort = 9100;
        public static int DefaultByteArraySize = 512;

        public PjlManager()
        {
            InitializeClient();
        }

        /// <summary>
        /// A TcpClient that has already connected cannot Connect again, so every request starts
        /// from a fresh client.
        /// </summary>
        private void InitializeClient()
        {
            if (client != null)
            {
                client.Close();
            }

            client = new TcpClient();
        }

        /// <summary>
        /// Sends the PJL command of the setting to the host and returns the response
        /// </summary>
        /// <param name="host"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        public override string GetSettingValue(
            DeviceAddress host,
            Setting setting)
        {
            // Throws InvalidCastException if the setting is not a PjlSetting.
            return GetSettingValue(host, (PjlSetting)setting);
        }


        public string GetSettingValue(
           DeviceAddress host,
           PjlSetting setting)
        {
            ValidatePjlGetParameters(host, setting);

            InitializeClient();
            client.Connect(host.HostAddress, DefaultPort);
            NetworkStream stream = client.GetStream();
            // Command and value are sent back to back with no separator. A null Value concatenates
            // as empty, so a get with no value sends only the command.
            string cmd = setting.Command + setting.Value;
            // Characters outside ASCII are sent as '?'.
            Byte[] ba = Encoding.ASCII.GetBytes(cmd);
            stream.Write(ba, 0, ba.Length);

            return ReadReply(stream);
            
        }

        /// <summary>
        /// Reads the device reply. Reads keep going while more data is already waiting on the stream,
        /// and only the bytes actually read are decoded.
        /// </summary>
        private static string ReadReply(NetworkStream stream)
        {
            Byte[] b = new byte[512];
            int n = stream.Read(b, 0, b.Length);
            StringBuilder sb = new StringBuilder();
            while (n > 0)
            {
                sb.Append(Encoding.ASCII.GetString(b, 0, n));
                if (!stream.DataAvailable)
                {
                    break;
                }
                n = stream.Read(b, 0, b.Length);
            }

            return sb.ToString();
        }


        /// <summary>
        /// Sends the PJL command of the setting to the device
        /// </summary>
        /// <param name="device"></param>
        /// <param name="setting"></param>
        public override void SetSettingValue(
            DeviceAddress device,
            Setting setting)
        {
            // The device reply returned by the typed overload is dropped here.
            SetSettingValue(device, (PjlSetting)setting);
        }

        public string SetSettingValue(
           DeviceAddress host,
           PjlSetting setting)
        {
            ValidatePjlSetParameters(host, setting);

            InitializeClient();
            client.Connect(host.HostAddress, DefaultPort);
            NetworkStream stream = client.GetStream();
            string cmd = setting.Command + setting.Value;
            Byte[] ba = Encoding.ASCII.GetBytes(cmd);
            stream.Write(ba, 0, ba.Length);

            return ReadReply(stream);

        }

        /// <summary>
        /// Iterates the specified list of settings retrieving their values from the specified host. Any settings that
        /// exception out have their Status property set to the exception
        /// </summary>
        /// <param name="address"></param>
        /// <param name="settings"></param>
        public void GetSettings(
            DeviceAddress address,
            List<PjlSetting> settings)
        {
            Validate(settings, new PjlSettingException("Pjl setting list must be specified."));

            foreach (PjlSetting item in settings)
            {
                try
                {
                    // A failure marks only that item and the loop moves on. Successful items keep
                    // whatever Status they already had.
                    item.Value = GetSettingValue(address, item);
                }
                catch (Exception e)
                {
                    item.Status = new PjlSettingException("Exception while retrieving parameter value", e);
                }
            }
        }

        /// <summary>
        /// Iterates the specified list of settings sending them to the specified host. Any settings that
        /// exception out have their Status property set to the exception
        /// </summary>
        /// <param name="address"></param>
        /// <param name="settings"></param>
        public void SetSettings(
            DeviceAddress address,
            List<PjlSetting> settings)
        {
            Validate(settings, new PjlSettingException("Pjl setting list must be specified."));

            foreach (PjlSetting item in settings)
            {
                try
                {
                    // Value is overwritten with the device reply, so after this call it no longer
                    // holds what was sent.
                    item.Value = SetSettingValue(address, item);
                   
                }
                catch (Exception e)
                {
                    item.Status = new PjlSettingException("Exception while retrieving parameter value", e);
                }
            }
        }



        /// <summary>
        /// Verifies that the specified values are sufficient to perform a get operation. 
        /// Throws an appropriate PjlSettingException if it is not.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="setting"></param>
        public void ValidatePjlGetParameters(
            DeviceAddress host,
            PjlSetting setting)
        {
            Validate(host, new PjlSettingException("Host IP address not specified."));
            Validate(setting, new PjlSettingException("Pjl setting not specified."));
            Validate(setting.Command, new PjlSettingException("Pjl setting Url not specified."));
        }

        /// <summary>
        ///  Verifies that the specified values are sufficient to perform a set operation. 
        ///  Throws an appropriate PjlSettingException if it is not.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="setting"></param>
        public void ValidatePjlSetParameters(
            DeviceAddress host,
            PjlSetting setting)
        {
            ValidatePjlGetParameters(host, setting);
            // A set needs everything a get does plus a Value. A get may leave Value null.
            Validate(setting.Value, new PjlSettingException("Pjl setting Value not specified."));
        }

    }
}
