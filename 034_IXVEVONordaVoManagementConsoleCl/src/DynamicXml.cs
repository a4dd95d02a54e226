/*
 * Exposes an XML element as a dynamic object so callers can read attributes and child elements
 * with member syntax. Parse and Load build the document and wrap its root element. TryGetMember
 * then resolves each member name against that element and wraps child elements again, so chained
 * member access walks down the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;
using System.Xml.Linq;

namespace IXVEVO.NordaVo.ManagementConsole.ClientSystemTray
{
    /// <summary>
    /// This utility class wraps all xml operations as implicity dynamic objects
    /// </summary>
    public class DynamicXml : DynamicObject
    {
           
        /// <summary>
        /// The element every lookup runs against; it is set once in the constructor and never
        /// changed.
        /// </summary>
        private XElement root;
        private DynamicXml(XElement rootEle) 
        {
          
            root = rootEle;
        }

        public static DynamicXml Parse(string xmlString)
        {
            return new DynamicXml(XDocument.Parse(xmlString).Root);
        }

        public static DynamicXml Load(string filename)
        {
            return new DynamicXml(XDocument.Load(filename).Root);
        }

        /// <summary>
        /// Lookup order: the name Value returns the element's text; then an attribute of that name;
        /// then two or more child elements, returned as a list of wrappers; then a single child
        /// element. For &lt;a x="1"&gt;&lt;b/&gt;&lt;b/&gt;&lt;/a&gt;, x gives "1" and b gives a
        /// two-item list.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = null;
            try
            {
                if (binder.Name == "Value")
                {
                    result = root.Value;
                }
                else
                {
                    var attribute = root.Attribute(binder.Name);
                    if (attribute != null)
                    {
                        result = attribute.Value;
                    }
                    else
                    {
                        var elements = root.Elements(binder.Name);
                        // Count() enumerates the matching children here, and Element below
                        // searches again; a single matching child falls through to that next step.
                        if (elements.Count() > 1)
                        {
                            result = elements
                                .Select(n => new DynamicXml(n)).ToList();
                            return true;
                        }

                        var element = root.Element(binder.Name);
                        if (element != null)
                        {
                            if (element.HasElements)
                            {
                                result = new DynamicXml(element);
                            }
                            else if (element.HasAttributes)
                            {
                                // A lone element with attributes but no children comes back as a
                                // one-item list, which gives callers the same shape as the
                                // repeated-element case.
                                List<DynamicXml> objList = new List<DynamicXml>();
                                objList.Add(new DynamicXml(element));
                                result = objList;
                            }
                            else
                            {
                                // A leaf with neither children nor attributes yields its text as a
                                // string.
                                result = element.Value;
                            }
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            // Reached when no attribute or child matches: the method still returns true with
            // result null, so a missing name reads as null instead of raising a binder error.
            return true;
        }
    }
}
