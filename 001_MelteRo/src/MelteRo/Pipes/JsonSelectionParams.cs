/*
 * Holds settings only, with no logic: two path strings, a selector name, value and verify value,
 * and two string dictionaries of hints to add and to remove, both null until assigned.
 */
using System;
using System.Collections.Generic;

namespace MelteRo.Pipes
{
    public class JsonSelectionParams
    {
        public String JsonPath {get; set;}

        public String ResponseJsonPath { get; set; }

        public String SelectorName { get; set; }

        public String SelectorValue { get; set; }

        public String SelectorVerifyValue { get; set; }

        public Dictionary<string, string> AdditionalHintValues { get; set; }
        public Dictionary<string, string> RemoveHintValues { get; set; }
    }
}
