using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace IXVEVO.Ralvidor.Common.PostcardClient.Utils.Cipher
{
    /// <summary>
    /// Filled by GetRSAKEMCipherData from the first key whose domain is supported. Each field stays
    /// null until its setter runs.
    /// </summary>
    public class PostcardRSAKEMCipherData : CipherData
    {
        private byte[] keyData;
        private string serverPublicKeyId;
        private string devicePemCertificate;
        private string deviceGeneratedSignature;

        /// <summary>
        /// getCipherData.
        /// </summary>
        /// <returns>byte[].</returns>
        public override byte[] GetCipherData()
        {
            // Returns the encrypted salt, already decoded from base64. This is what
            // postcardCipher.Decrypt receives.
            return this.keyData;
        }

        /// <summary>
        /// Returns the Device's Signature Received.
        /// </summary>
        /// <returns></returns>
        public string GetDeviceGeneratedSignature()
        {
            // Still base64 text here. PopulateDeviceSignatureData decodes its own copy from the
            // request.
            return this.deviceGeneratedSignature;
        }

        /// <summary>
        /// Returns the Device's Certificate as present in EntitySignature as present in KMMS's Domain Parameters.
        /// </summary>
        /// <returns></returns>
        public string GetDevicePemCertificate()
        {
            return this.devicePemCertificate;
        }

        /// <summary>
        /// Returns the Server Key ID as received in Post.
        /// </summary>
        /// <returns></returns>
        public string GetServerPublicKeyId()
        {
            return this.serverPublicKeyId;
        }

        /// <summary>
        /// Sets the Device Generated Signature.
        /// </summary>
        /// <param name="deviceGeneratedSignature"></param>
        public void SetDeviceGeneratedSignature(string deviceGeneratedSignature)
        {
            this.deviceGeneratedSignature = deviceGeneratedSignature;
        }

        /// <summary>
        /// Sets the Device Cert as present in Key's EntitySingature Object.
        /// </summary>
        /// <param name="devicePemCertificate"></param>
        public void SetDevicePemCertificate(string devicePemCertificate)
        {
            this.devicePemCertificate = devicePemCertificate;
        }

        /// <summary>
        /// Sets the key data.
        /// </summary>
        /// <param name="data">data.</param>
        public void SetKeyData(byte[] data)
        {
            this.keyData = data;
        }

        /// <summary>
        /// Sets the Server Key Id which must be matched with the Available KEY ID.
        /// </summary>
        /// <param name="serverPublicKeyId"></param>
        public void SetServerPublicKeyId(string serverPublicKeyId)
        {
            // Compared, ignoring case, against the local certificate serial with its first two
            // characters dropped.
            this.serverPublicKeyId = serverPublicKeyId;
        }
    }
}
