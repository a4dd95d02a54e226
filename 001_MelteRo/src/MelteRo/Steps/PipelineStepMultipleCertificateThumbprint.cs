namespace MelteRo.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    using EapXmlRepository;

    using MelteRo.Metadata;

    /// <summary>
    /// An EAP SDK pipeline step to get the only the thumbprint property of the specified 
    /// certificate request.  This step yields a thumbprint if successful, and 
    /// null otherwise.
    /// </summary>
    internal class PipelineStepMultipleCertificateThumbprint : PipelineStep
    {
        /// <summary>
        /// Pipeline step execution.  This method will get the values of the child nodes from the
        /// provided parent (pipeline.LastResult). The nodes comprising the
        /// array, then have their thumprints calculated. Returns an Dictionary<string, string> containing 
        /// the thumbprints as the keys, and the respective certificate values as the values. 
        /// </summary>
        /// <param name="stepResult">The step result.</param>
        /// <returns>
        ///   <c>true</c> if the thumbprint is successfully extracted, <c>false</c> otherwise.
        /// </returns>
        protected override bool Execute(out object stepResult)
        {
            // Certificates are gathered first, then hashed, so a bad entry throws inside the try
            // and is only logged.
            List<object> results = new List<object>();
            Dictionary<string, string> returnResults = new Dictionary<string, string>();
            // An empty or null reply skips parsing and yields an empty dictionary, and the step
            // still returns true.
            string httpResponse = (string)this.Pipeline.LastResult; 
            if (!(string.IsNullOrEmpty(httpResponse)))
            {
                try
                {
                    XmlDocument xDoc = EapXDocument.CreateXmlDocument(httpResponse);
                    XDocument xDescendent = new XDocument();
                    using (XmlNodeReader reader = new XmlNodeReader(xDoc))
                    {
                        // The DOM document is reloaded as an XDocument so that Descendants() can
                        // match elements by local name whatever their namespace.
                        xDescendent = XDocument.Load(reader);
                    }

                    var elements = xDescendent.Descendants();

                    foreach (var element in elements)
                    {
                        if (element.Name.LocalName.Equals("Certificate"))
                        {
                            results.Add(element.Value);
                        }                        
                    }

                    foreach (var item in results)
                    {
                        string thumbPrint = CertificateProperties.ThumbprintFromBase64Cer(item as string);
                        // Dictionary.Add throws on a repeated thumbprint. The catch below then
                        // keeps the entries added so far and drops the rest.
                        returnResults.Add(thumbPrint, item.ToString());
                    }
                }
                catch (Exception ex)
                {
                    // this is pretty indiscriminate, but as long as we never re-throw it's not horrible
                    Log.Error("PipelineStep MultipleCertificateThumbprint threw an exception: "
                              + "exceptionType= " + ex.GetType().Name + ", "
                              + "exceptionMessage= " + ex.Message);
                    // This assignment is overwritten below; either way the result is whatever was
                    // collected before the exception.
                    stepResult = returnResults;
                }  
            }

            stepResult = returnResults;             

            // This step never fails the pipeline, so callers must look at the dictionary contents
            // instead.
            return true;
        }        
    }
}
