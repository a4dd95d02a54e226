/*
 * Stores a file on a Zebra printer over TCP port 9100; the file content comes Base64-encoded in
 * the pipeline's last result and its name from the fileName parameter. After the upload the step
 * lists the printer's E: files and checks that the name appears, so a true result means the file
 * was both sent and found. Decoding errors map to InvalidInput and other failures to DeviceError.
 * On success the input passes through unchanged.
 */
namespace MelteRo.Steps
{
    using System;
    using System.Linq;
    using System.IO;
    using Zebra.Sdk.Comm;
    using Zebra.Sdk.Printer;
    using McoTranslation.Message;

    internal class PipelineStepDownloadFilesZebra : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string fileContent = (string)Pipeline.LastResult;
            if (string.IsNullOrEmpty(fileContent))
            {
                stepResult = string.Empty;
                Pipeline.ResultReason = McoResultReason.InvalidInput;
                string mesg = string.Format("Pipeline LastResult is null or empty.  Input Validation failed.");
                Log.Error(mesg);
                AddResultDetails("Input validation failed, NullOrEmpty File");
                return false;
            }

            object OobjFileName;
            Pipeline.Parameters.TryGetValue("fileName", out OobjFileName);
            // A missing parameter yields null here and is rejected just below.
            string fileName = (string)OobjFileName;
            if (string.IsNullOrEmpty(fileName))
            {
                stepResult = string.Empty;
                Pipeline.ResultReason = McoResultReason.InvalidInput;
                string mesg = string.Format("Parameter fileName is missing");
                Log.Error(mesg);
                AddResultDetails("Input validation failed, NullOrEmpty FileName");
                return false;
            }

            Log.Debug("File name: " + fileName);
            // Only ordinary spaces become underscores; for example "my label.zpl" becomes
            // "my_label.zpl". Other whitespace characters are left in place.
            fileName = fileName.Any(c => Char.IsWhiteSpace(c)) ? fileName.Replace(" ", "_") : fileName;
           
            const int port = 9100;
            Connection connect = null;

            try
            {
                connect = new TcpConnection(Pipeline.Access.Address, port);
                connect.Open();
                Log.Info("Connection opened");

                // Decoding happens inside the try, so bad Base64 is caught by the FormatException
                // handler below and reported as InvalidInput.
                byte[] fileNameInBytes = Convert.FromBase64String(fileContent); 
                StoreFileUtil storeFileUtil = new StoreFileUtil(connect);
                // The decoded bytes are sent straight from memory, so no local file is written.
                storeFileUtil.StoreFileOnPrinter(fileNameInBytes, fileName);

                string[] fileDetailsList = storeFileUtil.ListFiles("E:*.*");

                // The listing is searched for the upper-cased name as a substring of any entry;
                // for example "my_label.zpl" is looked for as "MY_LABEL.ZPL".
                if(!fileDetailsList.Any(x => x.Contains(fileName.ToUpper())))
                {
                    Pipeline.Result = McoResultCode.Failed;
                    Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
                    string errormsg = string.Format("Unable to find the filename " + fileName + " from the list.");
                    Log.Error(errormsg);
                    AddResultDetails(errormsg);
                    stepResult = string.Empty;
                    return false;
                }
            }
            catch (FormatException formatException)
            {
                stepResult = string.Empty;
                string errormsg = string.Format("Error while converting base64String to bytearray: " + formatException.Message);
                Log.Error(errormsg);
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.InvalidInput;
                AddResultDetails(errormsg);
                return false;            
            }
            catch (Exception exception)
            {
                stepResult = string.Empty;
                string errormsg = string.Format("Error while downloading files on printer: " + exception.Message);
                Log.Error(errormsg);
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.DeviceError;
                AddResultDetails(errormsg);
                return false;
            }
            finally
            {
                // connect stays null if the TcpConnection constructor threw, and in that case
                // there is nothing to close.
                if (connect != null)
                {
                    connect.Close();
                    Log.Info("Connection Closed");
                }
            }

            stepResult = Pipeline.LastResult;
            return true;
        }
    }
}
