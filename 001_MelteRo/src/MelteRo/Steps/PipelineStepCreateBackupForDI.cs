/*
 * Starts a backup job on a device through an HTTPS endpoint whose path comes from the "url"
 * parameter, then polls the job until it completes. Execute Base64-encodes the "password"
 * parameter into a BackupRestoreJob XML built by FormingTicketForBackup and POSTs it. It takes the
 * job page address from the reply's Location header and rewrites the placeholder host there to the
 * device address. It then GETs that page up to ten times, one second apart, with
 * GetOperationStatus reading JobState each time, and succeeds only on "Completed". Web protocol
 * errors are mapped the same way as in PipelineStepCreateBackup.
 */
namespace MelteRo.Steps
{
    using EapNetworkLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using EapXmlRepository;
    using McoTranslation.Message;
    using System.Text;
    using System.Xml;
    using MelteRo.Pipes;

    /// <summary>
    /// This class refers to Create Backup Method Details
    /// </summary>
    internal class PipelineStepCreateBackupForDI : PipelineStep
    {
        /// <summary>
        /// Gets or sets connectionFactory
        /// </summary>
        private IEapWebClientFactory webClientFactory;

        /// <summary>
        /// Gets or sets IEapWebClientFactory.
        /// </summary>
        internal IEapWebClientFactory WebClientFactory
        {
            // An unassigned factory is replaced by a new EapWebClientFactory on each read, so an
            // assigned one always takes precedence.
            private get => webClientFactory ?? new EapWebClientFactory();
            set => webClientFactory = value;
        }

        /// <summary>
        /// Executes step to create backup.
        /// </summary>
        /// <param name="stepResult">stepResult parameter holds the final result for create back up step execution.</param>
        /// <returns>True if successful; otherwise false.</returns>
        protected override bool Execute(out object stepResult)
        {
            EapHttpResponseMessage<string> response = null;
            string operationStatus = null;

            string deviceAddress = this.Pipeline.Access.Address;

            this.Pipeline.Parameters.TryGetValue("url", out object url);
            this.Pipeline.Parameters.TryGetValue("password", out object pwd);
            // The password is sent Base64-encoded over its UTF-8 bytes; for example, "abc" becomes
            // "YWJj".
            string password = Convert.ToBase64String(Encoding.UTF8.GetBytes(pwd.ToString()));

            string url1 = this.Pipeline.Access.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "https://[" + deviceAddress + "]" + url.ToString() : "https://" + deviceAddress + url.ToString();

            IEapWebClient webClient = this.WebClientFactory.Create(deviceAddress);

            // Forming ticket for sending request for generating output
            var xmlTicketForBackup = this.FormingTicketForBackup(password);

            try
            {
                var requestMessage = EapHttpRequestMessage.Create(HttpMethod.Post, url1, new NetLibDeviceCredentials(this.Pipeline.Access.Credentials.NetworkLibraryCredentials));
                requestMessage.Content = new StringContent(xmlTicketForBackup);
                response = webClient.UploadString(requestMessage);

                // Only the first Location value is used. A reply with no Location header, or an
                // empty one, is treated as the device not supporting this job.
                response.Headers.TryGetValue("Location", out IEnumerable<string> values);
                string location = values != null ? values.First() : null;
                if (string.IsNullOrEmpty(location))
                {
                    throw new EapItemNotSupportedException();
                }

                location = location.Replace("http://{device_name}:8080", this.Pipeline.Access.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "https://[" + deviceAddress + "]" : "https://" + deviceAddress);

                var ch_requestMessage = EapHttpRequestMessage.Create(HttpMethod.Get, location, new NetLibDeviceCredentials(this.Pipeline.Access.Credentials.NetworkLibraryCredentials));
                // The job page is fetched again on each pass of the loop below, so a newer state
                // is seen.

                int counter = 0;
                // Each pass waits 1000 ms before the GET, and the loop runs at most 10 times,
                // about ten seconds in all. It stops early only on the exact, case-sensitive text
                // "Completed".
                do
                {
                    PipelineStep.Log.Debug(string.Format("Delaying {0} millis before attempting to retrieve status from location page.", 1000));
                    ThreadManager.Sleep(1000, "phase=item execution, step=waiting between operations in CreateBackup");
                    response = webClient.DownloadString(ch_requestMessage);
                    operationStatus = this.GetOperationStatus(response.Content);
                    counter++;
                } while (counter < 10 && operationStatus != "Completed");
                // Any other final state, including one still running after ten tries, fails the
                // step with reason None, and stepResult holds the last page response.
                if (operationStatus == "Completed")
                {
                    stepResult = operationStatus;
                }
                else
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.None;
                    stepResult = response;
                    PipelineStep.Log.Error(string.Format("Pipeline step CreateBackupForDI failed. {0}", response));
                    return false;
                }
            }
            catch (EapInternalServerErrorException)
            {
                // stepResult is the last response seen, or null if the initial POST threw.
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.DeviceError;
                stepResult = response;
                PipelineStep.Log.Error(string.Format("Pipeline step CreateBackupForDI threw an EapInternalServerErrorException : {0}", response));
                return false;
            }
            catch (EapWebProtocolException ex)
            {
                string errorMessage = string.Format("httpstatus={0} message={1}", ex.Status, ex.Message);
                MelteRo.Steps.PipelineStep.Log.Error(errorMessage);
                // For bearer tokens, 401 and a 403 with no body become OAuth access errors, while
                // a 403 with a body means the device refuses this job.
                if (ex.AuthenticationType == AuthenticationType.Bearer)
                {
                    if (ex.Status == HttpStatusCode.Unauthorized)
                    {
                        throw new EapOAuthAccessException(ex.Message, ex);
                    }
                    else if (ex.Status == HttpStatusCode.Forbidden)
                    {
                        if (string.IsNullOrEmpty(ex.Content))
                        {
                            throw new EapOAuthAccessException(errorMessage, ex);
                        }

                        throw new EapItemNotSupportedException("CreateBackupForDI not supported");
                    }
                }

                // For other authentication types, 403 means bad administrator credentials and 404
                // means unsupported, and both are rethrown. Only 400 sets InvalidInput; any other
                // status is just logged and returned as false.
                if (ex.Status == HttpStatusCode.Forbidden)
                {
                    throw new EapUnauthorizedAccessException("Invalid Admin Credentials Supplied.");
                }
                else if (ex.Status == HttpStatusCode.BadRequest)
                {
                    this.Pipeline.Result = McoResultCode.Failed;
                    this.Pipeline.ResultReason = McoResultReason.InvalidInput;
                    MelteRo.Steps.PipelineStep.Log.Error(errorMessage);
                    this.AddResultDetails(string.Format("PipelineStep {0} : {1}", this.Pipeline.ExecuteNextOrderNumber, ex.InnerException != null ? ex.InnerException.Message : ex.Message));
                }
                else if (ex.Status == HttpStatusCode.NotFound)
                {
                    throw new EapItemNotSupportedException();
                }
                else
                {
                    MelteRo.Steps.PipelineStep.Log.Error("The details of the error occurred for method CreateBackup: exceptionType= " + ex.GetType().Name + ", exceptionMessage= " + ex.Message);
                }

                this.AddResultDetails(string.Format("PipelineStep {0} : {1}", this.Pipeline.ExecuteNextOrderNumber, ex.InnerException != null ? ex.InnerException.Message : ex.Message));

                stepResult = string.Empty;
                return false;
            }
            catch (Exception e)
            {
                // Every other exception, including a not-supported error thrown for a missing
                // Location, is logged, added to the details and rethrown.
                MelteRo.Steps.PipelineStep.Log.Error("The details of the error occurred for method CreateBackup: : exceptionType= " + e.GetType().Name + ", exceptionMessage= " + e.Message);
                this.AddResultDetails(string.Format("PipelineStep {0} : {1}", this.Pipeline.ExecuteNextOrderNumber, e.InnerException != null ? e.InnerException.Message : e.Message));
                throw e;
            }

            // This is reached only when the job page reported "Completed", which is also the step
            // result.
            return true;
        }

        /// <summary> Method to form create backup ticket</summary>
        /// <param name="objectPassword">Contains password.</param>
        /// <returns>responseInner.</returns>
        private string FormingTicketForBackup(string objectPassword)
        {
            // Only the password varies. The eight Category elements are fixed and name the setting
            // groups that go into the backup.
            string responseInner = null;

            XmlDocument soapXMLDoc = new XmlDocument();
            try
            {
                // The xmlns attributes declare the bkuprest and dd prefixes that the child
                // elements use.
                XmlElement bkuprestElement = soapXMLDoc.CreateElement("bkuprest", "BackupRestoreJob", "http://www.hp.com/schemas/imaging/con/ledm/backuprestore/2009/05/22");
                bkuprestElement.SetAttribute("xmlns:bkuprest", "http://www.hp.com/schemas/imaging/con/ledm/backuprestore/2009/05/22");
                bkuprestElement.SetAttribute("xmlns:dd", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                soapXMLDoc.AppendChild(bkuprestElement);

                XmlElement passwordElementGetbckup = soapXMLDoc.CreateElement("dd", "Password", "http://www.hp.com/schemas/imaging/con/dictionaries/1.0/");
                passwordElementGetbckup.InnerText = objectPassword;
                bkuprestElement.AppendChild(passwordElementGetbckup);

                XmlElement categorycopySettings = soapXMLDoc.CreateElement("bkuprest", "Category", "http://www.hp.com/schemas/imaging/con/ledm/backuprestore/2009/05/22");
                categorycopySettings.InnerText = "copySettings";
                bkuprestElement.AppendChild(categorycopySettings);

                XmlElement categoryDeviceSettings = soapXMLDoc.CreateElement("bkuprest", "Category", "http://www.hp.com/schemas/imaging/con/ledm/backuprestore/2009/05/22");
                categoryDeviceSettings.InnerText = "deviceSettings";
                bkuprestElement.AppendChild(categoryDeviceSettings);

                XmlElement categoryEmailAlertsSettings = soapXMLDoc.CreateElement("bkuprest", "Category", "http://www.hp.com/schemas/imaging/con/ledm/backuprestore/2009/05/22");
                categoryEmailAlertsSettings.InnerText = "emailAlertsSettings";
                bkuprestElement.AppendChild(categoryEmailAlertsSettings);

                XmlElement categoryFaxPhoneBook = soapXMLDoc.CreateElement("bkuprest", "Category", "http://www.hp.com/schemas/imaging/con/ledm/backuprestore/2009/05/22");
                categoryFaxPhoneBook.InnerText = "faxPhoneBook";
                bkuprestElement.AppendChild(categoryFaxPhoneBook);

                XmlElement categoryFaxSettings = soapXMLDoc.CreateElement("bkuprest", "Category", "http://www.hp.com/schemas/imaging/con/ledm/backuprestore/2009/05/22");
                categoryFaxSettings.InnerText = "faxSettings";
                bkuprestElement.AppendChild(categoryFaxSettings);

                XmlElement categoryFaxArchives = soapXMLDoc.CreateElement("bkuprest", "Category", "http://www.hp.com/schemas/imaging/con/ledm/backuprestore/2009/05/22");
                categoryFaxArchives.InnerText = "faxArchives";
                bkuprestElement.AppendChild(categoryFaxArchives);

                XmlElement categoryScanToEmailSettings = soapXMLDoc.CreateElement("bkuprest", "Category", "http://www.hp.com/schemas/imaging/con/ledm/backuprestore/2009/05/22");
                categoryScanToEmailSettings.InnerText = "scanToEmailSettings";
                bkuprestElement.AppendChild(categoryScanToEmailSettings);

                XmlElement categoryScanToFolderSettings = soapXMLDoc.CreateElement("bkuprest", "Category", "http://www.hp.com/schemas/imaging/con/ledm/backuprestore/2009/05/22");
                categoryScanToFolderSettings.InnerText = "scanToFolderSettings";
                bkuprestElement.AppendChild(categoryScanToFolderSettings);

                MelteRo.Steps.PipelineStep.Log.Debug("Ticket Formed for Generating Zip file");
                responseInner = soapXMLDoc.InnerXml.ToString();
            }
            catch (Exception e)
            {
                // On failure the pipeline is marked Failed/None and null is returned to Execute.
                MelteRo.Steps.PipelineStep.Log.Error("Not able to create xml ticket " + e.Message);
                this.Pipeline.Result = McoResultCode.Failed;
                this.Pipeline.ResultReason = McoResultReason.None;
            }

            return responseInner;
        }

        /// <summary>
        /// GetElementsByTagName matches the qualified name, so only a JobState element written with
        /// the prefix "j" is found. The text of the first match is returned.
        /// </summary>
        private string GetOperationStatus(string response)
        {
            XmlDocument document = EapXDocument.CreateXmlDocument(response);
            var statusnode = document?.GetElementsByTagName("j:JobState");
            return statusnode[0].InnerText;
        }
    }
}
