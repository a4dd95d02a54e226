using EapXmlRepository;

namespace MelteRo.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using log4net;

    using MelteRo.Metadata;

    /// <summary>
    /// An EAP SDK pipeline step to get the only the thumbprint property of multiple
    /// certificate requests. This step yields a List of fingerprints if successful, and 
    /// "NOT_SET" otherwise.  The list of fingerprints will include the provided 
    /// fingerprint in the list, ready to compare agains the device.
    /// </summary>
    internal class PipelineStepMultipleCAFingerPrint : PipelineStep
    {
        /// <summary>
        /// Pipeline step execution.  This method will get the values of the child nodes from the
        /// provided parent (pipeline.LastResult).  The nodes comprising the 
        /// array, then have their thumprints calculated. Returns an array of strings containing 
        /// the thumbprints. 
        /// </summary>
        /// <param name="stepResult">The step result.</param>
        /// <returns>
        ///   <c>true</c> if the thumbprint is successfully extracted, <c>false</c> otherwise.
        /// </returns> 
        protected override bool Execute(out object stepResult)
        {
            // input validation : operand is not null
            if (this.Operand == null)
            {
                stepResult = "ERROR_NULL_OPERAND";

                Log.Error(
                        "src=PipelineStepMultipleCAFingerPrint, method=Execute, "
                      + "address=" + Pipeline.Access.Address + ", "
                      + "message= operand is null.  An operand to compare against must be provided.  Input Validation failed.");

                AddResultDetails("Null operand failure in PipelineStepCertificates");

                return false;                
            }

            // input validation : operand is valid
            if (this.Operand.StartsWith("$"))
            {
                // A "$name" operand names a pipeline parameter; every '$' is removed to form the
                // key.
                string operandKeyName = this.Operand.Replace("$", string.Empty);
                object operandValue;
                this.Pipeline.Parameters.TryGetValue(operandKeyName, out operandValue);

                // A missing parameter and a parameter stored as null both fail validation here.
                if (operandValue == null)
                {
                    stepResult = "ERROR_INVALID_OPERAND_PARAMETER";

                    Log.Error(
                        "src=PipelineStepMultipleCAFingerPrint, method=Execute, "
                      + "address=" + Pipeline.Access.Address + ", "
                      + "message=operand " + this.Operand + " is invalid.  A valid operand value must be provided.  Input Validation failed.");

                    AddResultDetails("Input Validation failed, Invalid Operand");
                    return false;
                }
                else
                {
                    // The operand is upper-cased only when it comes from a parameter; a literal
                    // operand is compared exactly as written.
                    this.Operand = operandValue.ToString().ToUpperInvariant();
                }
            }

            List<object> results = new List<object>();
            string httpResponse = (string)this.Pipeline.LastResult;
            try
            {
                if (!(string.IsNullOrEmpty(httpResponse)))
                {
                    XmlDocument xDoc = EapXDocument.CreateXmlDocument(httpResponse);
                    XDocument xDescendent = new XDocument();
                    using (XmlNodeReader reader = new XmlNodeReader(xDoc))
                    {
                        xDescendent = XDocument.Load(reader);
                    }

                    var elements = xDescendent.Descendants();

                    foreach (var element in elements)
                    {
                        if (element.Name.LocalName.Equals("Certificate"))
                        {
                            string thumbPrint = CertificateProperties.ThumbprintFromBase64Cer(element.Value);
                            // Thumbprints are upper-cased so that Contains below matches the
                            // parameter value case-insensitively.
                            results.Add(thumbPrint.ToUpperInvariant());
                        }
                    }
                }

                // Add the supplied fingerprint ONLY IF it's not already present in the list of
                // fingerprints which came back from the device.
                if (!(results.Contains(this.Operand)))
                {
                    // The operand is always present in the result, even when the reply was empty.
                    // Devices that already hold it produce no duplicate entry.
                    results.Add(this.Operand);
                }
            }
            catch (Exception ex)
            {
                // this is pretty indiscriminate, but as long as we never re-throw it's not horrible
                Log.Error(string.Format("src=PipelineStepMultipleCAFingerPrint, method=Execute, address={0}, exceptiontype={1}, ", Pipeline.Access.Address, ex.GetType()) 
                            + "exceptionmessage=" + ex.Message);

                // On any failure the list holds exactly one entry, "NOT_SET", and the supplied
                // fingerprint is left out.
                results.Clear();

                // Mark the result as not set, since the fingerprints could not be obtained from the printer.
                results.Add("NOT_SET");
            }
            
            stepResult = results;             

            // The step returns true even after an error, so the outcome is carried only by the
            // list.
            return true;
        }        
    }
}
