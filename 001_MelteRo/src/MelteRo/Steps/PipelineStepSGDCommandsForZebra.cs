/*
 * Reads or writes one Zebra printer setting with SGD commands over a TCP connection to the
 * pipeline's device address, using Operand as the setting name. A Get request returns the device
 * reply as the step result. Any other request type sends the ValueToSet parameter, reads the
 * setting back, and fails the pipeline with SetVerifyFailed when the two differ. Connection
 * failures mark the pipeline Failed with NetworkError and return false. Other exceptions are
 * logged and rethrown, and the connection is closed on every path.
 */
using log4net;
using McoTranslation;
using McoTranslation.Message;
using System;
using EapNetworkLib;
using Zebra.Sdk.Comm;
using Zebra.Sdk.Printer;

namespace MelteRo.Steps
{
    /// <summary>
    /// This class is used to send the SGD command to Zebra Printers
    /// </summary>

    class PipelineStepSGDCommandsForZebra : PipelineStep
    {
        ///<summary>
        /// This method is used to send SGD command to Zebra Printers
        /// </summary>
        protected override bool Execute(out Object stepResult)
        {
            // Without an operand there is no setting name, so the step stops before any connection
            // is opened.
            if (Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";
                var msg = string.Format("PipelineStep Prepend operand is null.  An operand to compare against must be provided.  Input Validation failed.");
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }

            Connection connection = null;
            string value;
            var val=null as string;
            RequestOperationType XFormType =Pipeline.ConfigItemRequest.XFormType;
            try
            {
                connection = new TcpConnection(Pipeline.Access.Address, TcpConnection.DEFAULT_ZPL_TCP_PORT);
                connection.Open();

                // Only the enum name Get takes the read path; every other request type is handled
                // as a set.
                if (XFormType.ToString().Equals("Get"))
                {
                    value = SGD.GET(Operand, connection);

                    // A reply of "?" becomes EapItemNotSupportedException, which the general
                    // handler below logs and rethrows.
                    if (value.Equals("?"))
                    {
                        throw new EapItemNotSupportedException();
                    }
					stepResult = value;

                }
                else
                {
					object valuesToSet;
					// val stays null when the ValueToSet parameter is missing, and that null is
					// what SGD.SET receives.
					Pipeline.Parameters.TryGetValue("ValueToSet", out valuesToSet);
					if (valuesToSet != null)
					{
						val = valuesToSet.ToString();
					}
					SGD.SET(Operand, val, connection);

					#region to verify set

					// For HttpsEnable the read-back happens only after a network reset and a 60
					// second wait, through a second connection opened after the wait; the first
					// connection is still closed in the outer finally.
					if (Pipeline.ConfigItemRequest.ConfigItemId.Equals("HttpsEnable"))
					{
						
						int delayMilliseconds = 60000;
						StoreFileUtil storeFileUtil = new StoreFileUtil(connection);
                        Log.Info("A network  reset is happening for the Mco HttpsEnable in order to take effect.");
						storeFileUtil.ResetNetwork();

						Log.Info($"Delaying {delayMilliseconds} millis");
						System.Threading.Thread.Sleep(delayMilliseconds);
						Connection connection2 = new TcpConnection(Pipeline.Access.Address, TcpConnection.DEFAULT_ZPL_TCP_PORT);

						try
						{
							connection2.Open();
							var settedVal = SGD.GET(Operand, connection2);

							if (settedVal.Equals("?"))
							{
								throw new EapItemNotSupportedException();
							}
							value = settedVal;
						}
						finally
						{
							connection2.Close();
						}

					}
					else
					{
						var settedVal = SGD.GET(Operand, connection);

						if (settedVal.Equals("?"))
						{
							throw new EapItemNotSupportedException();
						}
						value = settedVal;
					}

					// value is a string, so this check passes only when the ValueToSet parameter
					// is a string with the same characters as the device reply; a missing
					// parameter always fails.
					if (!value.Equals(valuesToSet))
					{
						Pipeline.Result = McoResultCode.Failed;
						Pipeline.ResultReason = McoResultReason.SetVerifyFailed;
						stepResult = string.Empty;
						AddResultDetails(string.Format("Set Verification Failed, Requested Value : {0} and Device value : {1} doesn't match ", val,value));
						Log.Error(string.Format("Set Verification Failed at PipelineStepSGDCommandsForZebra, Requested Value : {0} and Device value : {1} doesn't match.", val,value));
						return false;
					}
					
					stepResult = Pipeline.LastResult;

					#endregion
				}

            }
            catch (ConnectionException ex)
            {
                // This handler comes before the general one, so network failures return false with
                // NetworkError instead of being rethrown.
                stepResult = string.Empty;
                string msg = string.Format("An error occured while connecting to device in PipelineStepSGDCommandsForZebra: " + ex.Message);
                Log.Error(msg);
                AddResultDetails(msg);
                Pipeline.Result = McoResultCode.Failed;
                Pipeline.ResultReason = McoResultReason.NetworkError;
                return false;
            }
            catch (Exception ex)
            {
                stepResult = string.Empty;
                string msg = string.Format("An Exception occured at PipelineStepSGDCommandsForZebra : " + ex.Message);
                Log.Error(msg);
                AddResultDetails(msg);
                throw ex;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    Log.Info("Connection Closed");
                }
            }

            // Reached only by a successful Get or a verified set.
            Log.DebugFormat("  PipelineStep #{0} PipelineStepSGDCommandsForZebra :{1} = {2}", Pipeline.ExecuteNextOrderNumber, Operand, stepResult);
            return true;
        }
    }
}
