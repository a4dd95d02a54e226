/*
 * Holds settings only, with no logic: an XPath, a response XPath, a selector name, value and
 * verify value, and one dictionary of additional hints that stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace MelteRo.Pipes
{
    /// <summary>
    /// XML Selection parameters.
    /// </summary>
    public class XmlSelectionParams
    {
        /// <summary>
        /// XML path (XPath)
        /// </summary>
        public String Xpath { get; set; }


        public String ResponseXPath { get; set; }

        public String SelectorName { get; set; }

        public String SelectorValue { get; set; }

        public String SelectorVerifyValue { get; set; }

        public Dictionary<string, string> AdditionalHintValues { get; set; }


    }
}
