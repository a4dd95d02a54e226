/*
 * Installs a PKCS#12 certificate bundle, passed Base64-encoded in the pipeline's last result, onto
 * a Zebra printer over raw TCP port 9100. Execute picks three printer file names from the
 * ConnectionType parameter and decodes the bundle to a temporary .pfx file. It then writes the
 * private key and client certificate, or else the CA chain, as PEM files in the user's Documents
 * folder and uploads each one with StoreFileUtil, deleting the local copies afterwards. Next it
 * sends a device reset, waits, and calls VerifyInstallation for each uploaded file; that method
 * opens its own connection and looks the name up in the printer's file list. Failures set
 * Pipeline.Result or ResultReason and return false, while success passes the input through
 * unchanged.
 */
namespace MelteRo.Steps
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using McoTranslation.Message;
    using Org.BouncyCastle.Crypto;
    using Org.BouncyCastle.OpenSsl;
    using Org.BouncyCastle.Security;
    using Zebra.Sdk.Comm;
    using Zebra.Sdk.Printer;

    internal class PipelineStepCertificateForZebra : PipelineStep
    {
        /// <summary>
        /// Printer file names for the Wireless case. Execute overwrites them for Wired and Https
        /// before any upload, and every later step of the same call reads these fields.
        /// </summary>
        private string PRIV_KEY_BASE_FILE_NAME = "PRIVKEY.NRD";
        private string CA_CERT_BASE_FILE_NAME = "CACERTSV.NRD";
        private string CLIENT_CERT_BASE_FILE_NAME = "CERTCLN.NRD";

        /// <summary>
        /// Upload flags record which of the three files were actually sent, so only those are
        /// verified after the reset.
        /// </summary>
        protected override bool Execute(out object stepResult)
        {
            // Wait in milliseconds (35 s) between sending the reset command and reconnecting for
            // verification.
            var pipelineStepDelay = 35000;
            bool uploadedPrivKey = false;
            bool uploadedClientCert = false;
            bool uploadedCaCert = false;

            string certificate = (string)Pipeline.LastResult;
            object OobjCertificate;
            // A missing parameter leaves the object null, so connection becomes null and fails the
            // check below.
            Pipeline.Parameters.TryGetValue("ConnectionType", out OobjCertificate);
            string connection = OobjCertificate != null ? OobjCertificate.ToString() : null;

            // Only the exact, case-sensitive values Wired, Wireless and Https pass; for example
            // "wired" is rejected with InvalidInput.
            if (connection != "Wired" && connection != "Wireless" && connection != "Https")
            {
                stepResult = string.Empty;
                Pipeline.ResultReason = McoResultReason.InvalidInput;
                string mesg = string.Format("PipelineStepCertificateForZebra failed. ConnectionType supports Wired / Wireless values." +
                                            "But the user has provided wrong value for ConnectionType Parameter. i.e: " + connection);
                Log.Error(mesg);
                AddResultDetails("ConnectionType supports Wired / Wireless values." +
                                 "But the user has provided wrong value for ConnectionType Parameter. i.e: " + connection);
                return false;
            }

            // assigning the required fileNames as per the ConnectionType
            if (connection == "Wired")
            {
                PRIV_KEY_BASE_FILE_NAME = "WIRED_KEY.NRD";
                CA_CERT_BASE_FILE_NAME = "WIRED_CA.NRD";
                CLIENT_CERT_BASE_FILE_NAME = "WIRED_CERT.NRD";
            }
            else if (connection == "Https")
            {
                PRIV_KEY_BASE_FILE_NAME = "HTTPS_KEY.NRD";
                CA_CERT_BASE_FILE_NAME = "HTTPS_CA.NRD";
                CLIENT_CERT_BASE_FILE_NAME = "HTTPS_CERT.NRD";
            }

            // This check runs only after the file names are chosen. An empty certificate returns
            // before anything is written or any connection is opened.
            if (string.IsNullOrEmpty(certificate))
            {
                stepResult = string.Empty;
                Pipeline.ResultReason = McoResultReason.InvalidInput;
                string mesg = string.Format("The certificate to set is null or empty.  Input Validation failed.");
                Log.Error(mesg);
                AddResultDetails("Input validation failed, NullOrEmpty Certificate");
                return false;
            }

            // 1. Converting string to bytearray and store it as pfx file. 
            byte[] certificateBytes;
            // Invalid Base64 throws FormatException here, outside the try block, so it leaves
            // Execute instead of becoming a DeviceError result.
            certificateBytes = Convert.FromBase64String(certificate);
            // The temporary .pfx is written under a random name in the current working directory,
            // because X509Certificate2 is loaded from a file path below.
            var tempFileName = System.IO.Path.GetRandomFileName().Replace(".tmp", ".pfx");
            File.WriteAllBytes(tempFileName, certificateBytes);
           
            object OobjPassword;
            Pipeline.Parameters.TryGetValue("password", out OobjPassword);
            // An absent password gives null, which is passed as it is to the X509Certificate2
            // constructor.
            string password = OobjPassword != null ? OobjPassword.ToString() : null;

            // The PEM files for the printer are staged here, each named after its printer file
            // name, and are deleted after each upload.
            string windowsDocuments = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            FileInfo file = new FileInfo(tempFileName);
            if (!file.Exists)
            {
                stepResult = string.Empty;
                Log.Warn("The provided certificate file (" + tempFileName + ") cannot be found.");
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.InvalidInput;
                AddResultDetails("The provided certificate file (" + tempFileName + ") cannot be found.");
                return false;
            }

            Log.Info("Accessing certificate file " + file.FullName);

            const int port = 9100;
            Connection connect = null;
            try
            {
                // The connection is opened inside the try, so a refused connection becomes a
                // DeviceError result and the finally still removes the temporary .pfx.
                connect = new TcpConnection(Pipeline.Access.Address, port);
                connect.Open();
                Log.Info("Connection opened");

                StoreFileUtil storeFileUtil = new StoreFileUtil(connect);
                
                // Loading the certificate from the pfx file.
                X509Certificate2 cert2 = new X509Certificate2(file.FullName, password, X509KeyStorageFlags.Exportable);
                
                // Extracting the certificate if it has private key in it. 
                if (cert2.HasPrivateKey)
                {
                    // Converts the .NET private key to a BouncyCastle key so PemWriter can write
                    // it; this export relies on the Exportable flag used when loading the .pfx.
                    AsymmetricKeyParameter privateKey =
                        DotNetUtilities.GetKeyPair(cert2.PrivateKey).Private;
                    if (privateKey != null)
                    {
                        Log.Info("Deleting " + PRIV_KEY_BASE_FILE_NAME);
                        // Removes any file of the same name already on the printer before the new
                        // one is stored.
                        storeFileUtil.DeleteFile(PRIV_KEY_BASE_FILE_NAME);

                        string fileNameWithPath = Path.Combine(windowsDocuments, PRIV_KEY_BASE_FILE_NAME);
                        try
                        {
                            // Saving the private key in a temporary .NRD file in Documents
                            using (FileStream stm = new FileStream(fileNameWithPath, FileMode.Create))
                            {
                                using (StreamWriter sw = new StreamWriter(stm))
                                {
                                    PemWriter pw = new PemWriter(sw);
                                    pw.WriteObject(privateKey);
                                    pw.Writer.Flush();
                                }
                            }
                            
                            // Copy the file from windows to printer
                            Log.Info("Sending PrivKey File");
                            // The file is sent only after the using blocks have closed the local
                            // stream, so the whole PEM content is on disk.
                            storeFileUtil.StoreFileOnPrinter(fileNameWithPath, "E:" + PRIV_KEY_BASE_FILE_NAME);
                            
                            uploadedPrivKey = true;
                        }
                        finally
                        {
                            // Local copies are removed whether or not the upload succeeded.
                            // File.Delete does nothing for a file that is already gone, so the
                            // repeated deletes of tempFileName here and later do not throw.
                            File.Delete(fileNameWithPath);
                            File.Delete(tempFileName);
                        }
                    }

                    // This runs for every bundle that has a private key, including one whose key
                    // conversion gave null; in that case the client certificate is uploaded
                    // without a key file.
                    if (cert2 != null)
                    {
                        Log.Info("Deleting " + CLIENT_CERT_BASE_FILE_NAME);
                        storeFileUtil.DeleteFile(CLIENT_CERT_BASE_FILE_NAME);

                        string fileNameWithPath = Path.Combine(windowsDocuments, CLIENT_CERT_BASE_FILE_NAME);
                        try
                        {
                            // Saving the client cert in a temporary .NRD file in Documents
                            using (FileStream stm = new FileStream(fileNameWithPath, FileMode.Create))
                            {
                                using (StreamWriter sw = new StreamWriter(stm))
                                {
                                    PemWriter pw = new PemWriter(sw);
                                    // Converts cert2 to a BouncyCastle certificate; only the
                                    // certificate itself is written to this file, not its key.
                                    pw.WriteObject(DotNetUtilities.FromX509Certificate(cert2));
                                    pw.Writer.Flush();
                                }
                            }
                            
                            // Copy the file from windows to printer
                            Log.Info("Sending Client Cert File");
                            storeFileUtil.StoreFileOnPrinter(fileNameWithPath, "E:" + CLIENT_CERT_BASE_FILE_NAME);

                            uploadedClientCert = true;
                        }
                        finally
                        {
                            File.Delete(fileNameWithPath);
                            File.Delete(tempFileName);
                        }
                    }
                }

                // Extracting the CA chain of the given certificate when no private key was uploaded.
                if (!uploadedPrivKey)
                {
                    // The chain is uploaded only when no private key was sent. Revocation is not
                    // checked and an unknown root is accepted, so Build still fills ChainElements;
                    // its boolean result is not consulted.
                    X509Chain ch = new X509Chain();
                    ch.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    ch.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
                    ch.Build(cert2);

                    List<X509Certificate2> publicChain = new List<X509Certificate2>();
                    // ChainElements begins with cert2 itself, so the CA file holds the certificate
                    // followed by whatever issuers could be found.
                    for (int i = 0; i < ch.ChainElements.Count; i++)
                    {
                        X509ChainElement el = ch.ChainElements[i];
                        publicChain.Add(new X509Certificate2(el.Certificate));
                    }

                    if (publicChain.Any())
                    {
                        Log.Info("Deleting " + CA_CERT_BASE_FILE_NAME);
                        storeFileUtil.DeleteFile(CA_CERT_BASE_FILE_NAME);

                        string fileNameWithPath = Path.Combine(windowsDocuments, CA_CERT_BASE_FILE_NAME);
                        try
                        {
                            // Saving the ca cert in a temporary .NRD file in Documents
                            using (FileStream stm = new FileStream(fileNameWithPath, FileMode.Create))
                            {
                                using (StreamWriter sw = new StreamWriter(stm))
                                {
                                    PemWriter pw = new PemWriter(sw);

                                    // Every chain element is appended to the same PEM file, one
                                    // block after another, in chain order.
                                    foreach (X509Certificate2 cert in publicChain)
                                    {
                                        pw.WriteObject(DotNetUtilities.FromX509Certificate(cert));
                                        pw.Writer.Flush();
                                    }
                                }
                            }
                            
                            // Copy the file from windows to printer
                            Log.Info("Sending CA Cert File");
                            storeFileUtil.StoreFileOnPrinter(fileNameWithPath, "E:" + CA_CERT_BASE_FILE_NAME);

                            uploadedCaCert = true;
                        }
                        finally
                        {
                            File.Delete(fileNameWithPath);
                            File.Delete(tempFileName);
                        }
                    }
                }

                // Resetting the network with "! U1 setvar device.reset y" in order to copy RAM files in NRAM.
                Log.Info("Completed Upload Certificate. Reset Network");
                // The command is sent as UTF-8 bytes over the upload connection, which the finally
                // block closes later; the CRLF ends the command.
                const string command = "! U1 setvar \"device.reset\" \"y\"\r\n";
                connect.Write(Encoding.UTF8.GetBytes(command));
                Log.Info("Network reset command sent successfully");

                Log.Info(string.Format("Delaying {0} millis", pipelineStepDelay));
                // Blocks the pipeline thread for the full 35 s before any verification starts.
                Thread.Sleep(pipelineStepDelay);

                // Checking the availability of the installed file in the printers.

                // Verifying the installation of "PRIV_KEY_BASE_FILE_NAME".
                if (uploadedPrivKey)
                {
                    Log.Info("Verifying  " + PRIV_KEY_BASE_FILE_NAME);
                    // Verification stops at the first missing file, leaving the ResultReason set
                    // by VerifyInstallation and an empty stepResult.
                    if (!VerifyInstallation(PRIV_KEY_BASE_FILE_NAME))
                    {
                        stepResult = string.Empty;
                        return false;
                    }
                }

                // Verifying the installation of "CLIENT_CERT_BASE_FILE_NAME".
                if (uploadedClientCert)
                {
                    Log.Info("Verifying  " + CLIENT_CERT_BASE_FILE_NAME);
                    if (!VerifyInstallation(CLIENT_CERT_BASE_FILE_NAME))
                    {
                        stepResult = string.Empty;
                        return false;
                    }
                }

                // Verifying the installation of "CA_CERT_BASE_FILE_NAME".
                if (uploadedCaCert)
                {
                    Log.Info("Verifying  " + CA_CERT_BASE_FILE_NAME);
                    if (!VerifyInstallation(CA_CERT_BASE_FILE_NAME))
                    {
                        stepResult = string.Empty;
                        return false;
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions from connecting, loading the .pfx, uploading or sending the reset end
                // here as DeviceError, with the message added to the result details.
                stepResult = string.Empty;
                Log.Error("Error while setting up certificates: " + exception.Message);
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                AddResultDetails("Error while setting up certificates: " + exception.Message);
                return false;
            }
            finally
            {
                // Runs on every exit from the try, including the early returns after a failed
                // verification. The temporary .pfx is removed and the upload connection closed.
                File.Delete(tempFileName);
                if (connect != null)
                {
                    connect.Close();
                    Log.Info("Connection Closed");
                }
            }

            // On success, the original Base64 input is passed on unchanged as the step result.
            stepResult = Pipeline.LastResult;
            return true;
        }

        /// <summary>
        /// Opens a fresh connection on port 9100 and lists the printer's E:*.NRD files. The file
        /// counts as installed if any listed entry contains fileName as a case-sensitive substring.
        /// </summary>
        public bool VerifyInstallation(string fileName)
        {
            Log.Info("Verify installed files");
            Connection zebraConnection = new TcpConnection(Pipeline.Access.Address, 9100);
            try
            {
                Log.Info("Connecting to Printer");
                zebraConnection.Open();
                Log.Info("Connection Opened. List Files");

                string[] lst = (new StoreFileUtil(zebraConnection)).ListFiles("E:*.NRD");
                if (!lst.Any(x => x.Contains(fileName)))
                {
                    // A name missing from the list sets Failed with SetVerifyFailed, without
                    // adding result details.
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Error while listing files: " + ex.Message);
                AddResultDetails("Error while listing files: " + ex.Message);
                // A listing error whose message mentions "No files found" is reported as
                // FileNotFound; any other exception becomes DeviceError. Both cases add the
                // message to the result details.
                if (ex.Message.Contains("No files found"))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.FileNotFound;
                    return false;
                }

                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                return false;
            }
            finally
            {
                // Closes this verification connection on every path, including the returns above.
                zebraConnection.Close();
                Log.Info("Connection Closed");
            }

            return true;
        }

    }
}
