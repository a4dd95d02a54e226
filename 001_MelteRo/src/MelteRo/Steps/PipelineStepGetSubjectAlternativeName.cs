/*
 * Builds the subject alternative names from the previous step's JSON. For each "identity" member
 * one level below the root, it adds the hostname. It adds hostname.domain when a domain name
 * exists and the domainNameV6 name when present. Duplicates are removed and the names are joined
 * with "|".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using Newtonsoft.Json.Linq;


namespace MelteRo.Steps
{
    class PipelineStepGetSubjectAlternativeName : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string path = Pipeline.LastResult?.ToString();
            List<string> idList = new List<string>();

            try
            {
                JObject json = JObject.Parse(path);

                var tokens = json.SelectTokens("*.identity").
                     Select(t => t).
                     ToList();

                foreach (var token in tokens)
                {

                    var name = JObject.Parse(token.ToString()).SelectToken("domainName.name")?.ToString();
                    var hostName = JObject.Parse(token.ToString()).SelectToken("hostname.name")?.ToString();
                    var name1 = JObject.Parse(token.ToString()).SelectToken("domainNameV6.name")?.ToString();

                    // Example: hostname "printer", domain "corp", V6 name "corp6" gives
                    // "printer|printer.corp|corp6"; a missing hostname adds an empty entry.
                    idList.Add(hostName);

                    if (!string.IsNullOrEmpty(name))
                    {
                        idList.Add(hostName + "." + name);
                    }
                    if (!string.IsNullOrEmpty(name1))
                    {
                        idList.Add(name1);
                    }
                }

                stepResult = string.Join("|", idList.Distinct());
                return true;
            }
            catch (JsonReaderException e)
            {
                string errorMessage = $"PipelineStepGetSubjectAlternativeName failed:{e}";
                stepResult = string.Empty;
                Log.Error(errorMessage);
                AddResultDetails("Caught exception while parsing json in PipelineStepGetSubjectAlternativeName.");
                return false;
            }

        }
    }
}
