/*
 * Selects elements from the previous step's XML with the sequenceXPath parameter, and optionally
 * sorts them by the text of a sortXPath child and replaces each with its itemXPath child. The
 * selected values are joined with '|' and converted by TypeConverter.StringListToStringDictionary.
 * Null XML returns false; empty XML or no matches returns true with an empty string.
 */
using System;
using System.Linq;
using System.Management.Instrumentation;
using System.Xml.XPath;
using MelteRo.Metadata;
using MelteRo.Binding;
using EapXmlRepository;

namespace MelteRo.Steps
{
    internal class PipelineStepQueryXPathElements : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            object rawItemXpath;
            Pipeline.Parameters.TryGetValue("itemXPath", out rawItemXpath);
            object rawSequenceXpath;
            Pipeline.Parameters.TryGetValue("sequenceXPath", out rawSequenceXpath);
            object rawSortXPath;
            Pipeline.Parameters.TryGetValue("sortXPath", out rawSortXPath);
            string itemXPath = null;
            // get the input sequence
            var xml = (string)Pipeline.LastResult;
            // This default is what is returned for empty XML or when no elements match.
            stepResult = string.Empty;
            // Checks for empty strings
            if (xml == null)
            {
                var msg = "QueryXPathElements xml input is empty";
                Log.Error(msg);
                AddResultDetails(msg);
                return false;
            }
            if (xml == string.Empty)
            {
                return true;
            }
            // Load signals a parse failure by returning null, which is handled below.
            var document = EapXDocument.Load(xml);
            if (document == null)
            {
                stepResult = ("Failed to parse document from specified xml");
                Log.Error(stepResult.ToString());
                AddResultDetails((string)stepResult);
                return false;
            }

            var sequenceXPath = (string)rawSequenceXpath;
            var elements = document.XPathSelectElements(sequenceXPath, document.NsMgr);
            string sortXPath = (string)rawSortXPath;
            if (sortXPath != null)
            {
                // Elements without a sort node are dropped, and the rest are ordered by text
                // rather than number, so "10" sorts before "9".
                elements = from x in elements where x.XPathSelectElement(sortXPath, document.NsMgr) != null orderby x.XPathSelectElement(sortXPath, document.NsMgr).Value select x;
            }

            itemXPath = (string)rawItemXpath;
            if (!string.IsNullOrEmpty(itemXPath))
            {
                // Elements without an item node are dropped, and the item node itself replaces its
                // parent in the output.
                elements = from x in elements
                           where x.XPathSelectElement(itemXPath, document.NsMgr) != null
                           select x.XPathSelectElement(itemXPath, document.NsMgr);
            }

            // Count() runs the deferred query, and the join below runs it again.
            if (elements.Count() > 0)
            {
                // Values are joined with '|': "a" and "b" become "a|b", so a value that itself
                // contains '|' cannot be told apart from two values.
                stepResult = (TypeConverter.StringListToStringDictionary(string.Join(string.Format("{0}", '|'),
                    (from x in elements select (x != null && x.Value != null ? x.Value : string.Empty)).ToArray()), ValueTypeType.String));
            }
            Log.DebugFormat("  PipelineStep #{0} QueryXPathElements results: {1}", Pipeline.ExecuteNextOrderNumber, stepResult);
            return true;
        }

    }
}
