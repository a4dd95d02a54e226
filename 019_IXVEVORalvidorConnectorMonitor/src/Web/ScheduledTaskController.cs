/*
 * Web API endpoints for scheduling a connector upgrade and for cleaning up the scheduled task.
 * Post checks the correlation id, a positive delay, an existing installer whose product name
 * matches, and non-null arguments. It then checks that the installer's signing certificate chain
 * builds and that its subject has one of two accepted common names. Only then does it ask the
 * upgrade scheduler to create the task. Failures map to 400 for validation and 500 when scheduling
 * fails. PostClean validates the id and returns the scheduler's cleanup result as the body.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Web.Http;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Connector.Monitor.Upgrade;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;

namespace IXVEVO.Ralvidor.Connector.Monitor.Web
{
    [RoutePrefix("internalAPI/ScheduledTask")]
    public class ScheduledTaskController : MonitorControllerBase
    {
        /// <summary>
        /// Compared case-insensitively with the installer's version resource product name; the
        /// protected setter lets a subclass change it.
        /// </summary>
        public string ExpectedProductName { get; protected set; }

        public ScheduledTaskController(IUpgradeScheduler upgradeScheduler)
        {
            this.itsUpgradeScheduler = upgradeScheduler;
            this.ExpectedProductName = "IXVEVO JetAdvantage Management Connector";

            return;
        }

        /// <summary>
        /// Schedules the installer once the request and the installer's signature are valid (else
        /// 400); 500 when the task cannot be created.
        /// </summary>
        [Route("")]
        public HttpResponseMessage Post(ScheduledUpgradeRequest requestData)
        {
            var validation = ValidateScheduledRequestData(requestData);
            // The signature check runs only when the request passed, so it never sees an empty or
            // missing installer path from an invalid request.
            validation = validation.IsValid ? ValidateFileSignature(requestData.InstallerLocation) : validation;
            if (!validation.IsValid)
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, validation.Message);

            // A false from the scheduler means the task was not created and gives a 500.
            if (!itsUpgradeScheduler.SchedulerUpgrade(requestData))
                return Request.CreateErrorResponse(HttpStatusCode.InternalServerError, ReturnMessage("The upgrade task could not be created."));

            return Request.CreateResponse(HttpStatusCode.OK, new CorrelatedStatusData { CorrelationId = requestData.CorrelationId, Status = "UpgradeScheduled" });
        }

        /// <summary>
        /// Removes the upgrade task's entries from the task scheduler; the answer carries the
        /// cleaner's result (none when it removed them).
        /// </summary>
        [Route("Clean")]
        public HttpResponseMessage PostClean(CorrelatedData requestData)
        {
            var validation = ValidateRequestData(requestData);
            if (!validation.IsValid)
                return Request.CreateErrorResponse(HttpStatusCode.BadRequest, validation.Message);

            // Whatever CleanScheduler returns is serialized as the response body with a 200
            // status.
            return Request.CreateResponse(HttpStatusCode.OK, itsUpgradeScheduler.CleanScheduler());
        }


        /// <summary>
        /// Returns a formatted return message.
        /// Format: "source=" + Name + "message=" + message
        /// </summary>
        private string ReturnMessage(string message)
        {
            // Nothing separates Name from message=, so Invalid delay. becomes source=monitor
            // scheduled task controllermessage=Invalid delay.
            return "source=" + Name + "message=" + message;
        }

        /// <summary>
        /// Validate the correlationID, installer location, and arguments.
        /// </summary>
        /// <param name="upgradeRequest"></param>
        /// <returns></returns>
        private MonitorControllerBase.ValidationResult ValidateScheduledRequestData(ScheduledUpgradeRequest upgradeRequest)
        {
            // Check for correlationId
            MonitorControllerBase.ValidationResult result = ValidateRequestData(upgradeRequest);
            // Checks run in order and stop at the first failure, each traced at info level. For
            // example, Delay 0 fails here before the installer path is examined.
            if (result.IsValid)
            {
                if (upgradeRequest.Delay <= 0)
                {
                    ScheduledTaskTracer.InfoMsg("Invalid request: Delay={0}", null, new object[] { upgradeRequest.Delay });
                    return new MonitorControllerBase.ValidationResult(false, this.ReturnMessage("Invalid delay."));
                }
                else if (string.IsNullOrWhiteSpace(upgradeRequest.InstallerLocation))
                {
                    ScheduledTaskTracer.InfoMsg("Invalid request: InstallerLocation={0}", null, new object[] { upgradeRequest.InstallerLocation });
                    return new MonitorControllerBase.ValidationResult(false, this.ReturnMessage("Invalid installer."));
                }
                else if (!System.IO.File.Exists(upgradeRequest.InstallerLocation))
                {
                    ScheduledTaskTracer.InfoMsg("Invalid request: InstallerLocation={0} does not exist.", null, new object[] { upgradeRequest.InstallerLocation });
                    return new MonitorControllerBase.ValidationResult(false, this.ReturnMessage("Installer does not exist."));
                }
                else
                {
                    // Check for product name.
                    FileVersionInfo productDetails = System.Diagnostics.FileVersionInfo.GetVersionInfo(upgradeRequest.InstallerLocation);

                    // A file with no version resource has a null ProductName, which never equals
                    // the expected name, so it is rejected.
                    if (!string.Equals(productDetails.ProductName, ExpectedProductName, StringComparison.OrdinalIgnoreCase))
                    {
                        ScheduledTaskTracer.InfoMsg("Invalid request: InstallerLocation={0} is not a connector upgrade installer.", null, new object[] { upgradeRequest.InstallerLocation });
                        return new MonitorControllerBase.ValidationResult(false, this.ReturnMessage("Installer is not a connector upgrade installer."));
                    }
                    else if (upgradeRequest.InstallerArguments == null)
                    {
                        ScheduledTaskTracer.InfoMsg("Invalid request: InstallerArguments={0}", null, new object[] { upgradeRequest.InstallerArguments });
                        return new MonitorControllerBase.ValidationResult(false, this.ReturnMessage("Installer arguments are null."));
                    }
                }
            }

            // Reached when the correlation check failed, returning that failure, or when every
            // check passed, returning the valid result.
            return result;
        }

        /// <summary>
        /// Returns validation result of file.
        /// - File exists, and
        /// - File is digitally signed, and
        /// - File's digital signature is IXVEVO.
        /// </summary>
        /// <param name="pathAndFile">complete path and file name.</param>
        /// <returns>Validity of the file.</returns>
        private MonitorControllerBase.ValidationResult ValidateFileSignature(string pathAndFile)
        {
            if(string.IsNullOrEmpty(pathAndFile))
            {
                return new ValidationResult(false, this.ReturnMessage("null file name"));
            }
            else if (!System.IO.File.Exists(pathAndFile))
            {
                return new ValidationResult(false, this.ReturnMessage("The file " + pathAndFile + " could not be found"));
            }
            else
            {
                X509Certificate2 fileCertificate;
                try
                {
                    // Reads the certificate of the file's signer; a file with no signature raises
                    // CryptographicException, which is reported as not signed.
                    X509Certificate x509Cert = X509Certificate.CreateFromSignedFile(pathAndFile);
                    fileCertificate = new X509Certificate2(x509Cert);
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    return new ValidationResult(false, this.ReturnMessage("The file " + pathAndFile + " is not signed"));
                }
                //Extract Certificate publisher. 
                if (!CertificateSignedByHP(fileCertificate))
                {
                    return new ValidationResult(false, this.ReturnMessage("File not signed by IXVEVO"));
                }
                else
                {
                    return new ValidationResult(true, this.ReturnMessage("success"));
                }
            }
        }


        /// <summary>
        /// Validates if the certificate is from IXVEVO.
        /// CN=MellaDor
        /// </summary>
        /// <param name="fileCertificate"></param>
        /// <returns></returns>
        private static bool CertificateSignedByHP(X509Certificate2 fileCertificate)
        {
            // The chain must build under the default chain policy, which includes online
            // revocation checking; any failure rejects the file.
            X509Chain chain = new X509Chain();
            if (!chain.Build(fileCertificate))
            {
                return false;
            }

            string subject = fileCertificate.SubjectName.Name;
            // An empty subject is replaced with text that contains neither accepted name, so it
            // fails the check below.
            if (string.IsNullOrEmpty(subject))
            {
                subject = "subject name was null or empty";
            }

            // A case-sensitive substring test: the subject passes if it contains either accepted
            // CN anywhere in it.
            if ( !(subject.Contains(@"CN=MellaDor") || subject.Contains(@"CN=IXVEVO Inc.")) )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the upgrade task and cleans it up; set once in the constructor.
        /// </summary>
        private readonly IUpgradeScheduler itsUpgradeScheduler;


        protected override IXVEVO.Ralvidor.Common.Diagnostic.ITracer Tracer
        {
            get { return ScheduledTaskTracer; }
        }

        protected override string Name
        {
            get { return "monitor scheduled task controller"; }
        }

         /// <summary>
         /// One tracer is shared by every instance; validation failures go through it at info
         /// level.
         /// </summary>
         private static readonly ITracer ScheduledTaskTracer = InstrumentationFactory.CreateTracer(typeof(ScheduledTaskController));
    }
}
