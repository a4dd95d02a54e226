using System;
using System.Xml.XPath;
using System.Xml.Linq;
using EapNetworkLib;

namespace MelteRo.Binding
{
    /// <summary>
    /// Binding criteria built from a device class specification; specificity is decided first by
    /// attribute count, then by the applicability of the binding hints.
    /// </summary>
    public class BindCriteriaAttributes : BindCriteria
    {
        public BindCriteriaAttributes (XElement bH, DeviceClassSpecification ds, string sId) 
        {
            BoundHint = bH;
            DeviceClassSpec = ds;
            SupportedId = sId;
        }
    
        /// <summary>
        /// Gets the bound hint.
        /// </summary>
        /// <value>The bound hint.</value>
        public XElement BoundHint { get; }

        /// <summary>
        /// Gets the device class specification.
        /// </summary>
        /// <value>The device class spec.</value>
        public DeviceClassSpecification DeviceClassSpec { get; } 
        
        /// <summary>
        /// Gets the most relevant but still supported id in the 
        /// criteria.
        /// </summary>
        /// <value>The supported id.</value>
        public string SupportedId { get; }
        
        /// <summary>
        /// Determines if this criteria matches more specifically than the input criteria
        /// </summary>
        /// <param name="compCriteria">criteria being compared with.</param>
        /// <returns>true if this criteria is more specific than the compared criteria.</returns>
        public override bool IsMoreSpecific(BindCriteria compCriteria)
        {
            // A criteria of any other type is never outranked by this one.
            if (!(compCriteria is BindCriteriaAttributes atts))
            {
                return false;
            }

            // More required attributes means a narrower match, e.g. 3 attributes beats 2.
            if (DeviceClassSpec.NumberAttributes > atts.DeviceClassSpec.NumberAttributes)
            {
                return true;
            }
			// On equal attribute counts the tie is settled from the binding XML; note the argument
			// order, where the compared criteria's hint is the current match.
			if (DeviceClassSpec.NumberAttributes == atts.DeviceClassSpec.NumberAttributes)
			{
				return OverrideBinding(atts.BoundHint, BoundHint);
			}
			return false;
		}

		/// <summary>
		/// Returns true only when the current match is not an exclusion and the proposed match is
		/// one, so an exclude rule overrides an equally specific include rule.
		/// </summary>
		private static bool OverrideBinding(XElement currentMatch, XElement proposedMatch)
		{
			var appXAtt = currentMatch.XPathSelectElement("ozbind:Applicability", BindingFactory.Instance.BindingItemNsMgr);

			// Without an Applicability element nothing can be compared, so the current match is
			// kept.
			if (appXAtt == null)
			{
				EapLog.BindingLog.Warn("src=Binding Criteria method=BindCriteriaAttributes message=Missing Applicability in binding xml with current match " + currentMatch.Name + " and proposed match " + proposedMatch.Name);
				return false;
			}

			var defaultNsUri = BindingFactory.Instance.BindingItemNsMgr.LookupNamespace(BindingFactory.Instance.PathBuild.DefaultNsPrefix);

			// If the default prefix maps to no namespace, the AppType attribute cannot be
			// addressed and the current match is kept.
			if (!string.IsNullOrEmpty(defaultNsUri))
			{
                string appTypValue = appXAtt.Attribute(XName.Get("AppType", defaultNsUri))?.Value;
                // An existing exclusion is never replaced by an equally specific rule. The
                // comparison is case-sensitive.
                if (null != appTypValue && appTypValue.Equals("exclude"))
                {
                    return false;
                }

                var potentialAppXAtt = proposedMatch.XPathSelectElement("ozbind:Applicability", BindingFactory.Instance.BindingItemNsMgr);

				if (potentialAppXAtt == null)
				{
					EapLog.BindingLog.Warn("src=Binding Criteria method=BindCriteriaAttributes message=Missing Applicability in binding xml with current match " + currentMatch.Name + " and proposed match " + proposedMatch.Name);
					return false;
				}

                appTypValue = potentialAppXAtt.Attribute(XName.Get("AppType", defaultNsUri))?.Value;
                // The override happens only when the proposed match is an exclusion.
                if (null != appTypValue && appTypValue.Equals("exclude"))
                {
                    return true;
                }
            }

            return false;
		}
	}
}
