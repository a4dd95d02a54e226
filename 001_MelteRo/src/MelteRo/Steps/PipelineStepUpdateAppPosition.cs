/*
 * Moves an installed app's icon to the first or last visible position in a device's UI
 * configuration over XML REST. It reads the current configuration. If the app is not already where
 * iconPlacementPriority asks, it rebuilds the access-point list on the
 * originalUIConfigurationServiceState template, writes it, and reads back to verify. On a paged
 * layout asking for the lowest placement, a failed first try is retried with the app on a new
 * page. Outcomes are reported as three keys in the response's result details, not through the
 * return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelteRo.Pipes;
using IXVEVO.JamServices.Libraries.Wpp;
using McoTranslation.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;

namespace MelteRo.Steps
{
    class PipelineStepUpdateAppPosition : PipelineStep
    {
        //Not readonly, so unit test can use mock
        INetworkManagerXmlRest _xmlRestManager;

        /// <summary>
        /// Every read and write uses this URL and xpath; the write calls take the get ticket as
        /// well as the set ticket.
        /// </summary>
        internal const string Url = "/uiconfiguration";
        internal const string setTicket = "SetRequestJedi.UIConfigurationServiceForMco.McoTicket";
        internal const string getTicket = "GetRequestJedi.UIConfigurationService";
        internal const string xpath = "//s:Envelope/s:Body/uiconfig:UIConfigurationService";
        /// <summary>
        /// Namespace for every element name looked up here: AccessPoint, AccessPoints, Visible,
        /// Identifier and PageNumber.
        /// </summary>
        internal const string accessUrl = "http://www.hp.com/schemas/imaging/con/service/uiconfiguration/2010/08/13";
        /// <summary>
        /// The only two accepted iconPlacementPriority values; TryGetParameters rejects any other.
        /// </summary>
        const string HighestPriorityPlacement = "HighestPriorityPlacement";
        const string LowestPriorityPlacement = "LowestPriorityPlacement";

        /// <summary>
        /// Falls back to the step's NetworkManager whenever no override has been assigned; the
        /// getter is private, so only this class reads it.
        /// </summary>
        internal INetworkManagerXmlRest XmlRestManager
        {
            private get { return _xmlRestManager ?? NetworkManager; }
            set { _xmlRestManager = value; }
        }

        protected override bool Execute(out object stepResult)
        {            
            stepResult = null;

            // A false return ends the step with true and no device call. TryGetParameters has
            // already recorded the reason, except when no priority was given at all.
            if (!TryGetParameters(out string appId, out string iconPlacementPriority, out string originalUIConfigurationServiceState))
            {
                return true;
            }
            try
            {
                Log.Debug($"Attempting to place appId using iconPlacementPriority: {iconPlacementPriority}");

                // Only need properly shaped input
                var uiConfigurationState = XmlRestManager.GetXmlRestValue(Pipeline, Url, new XmlSelectionParams() { Xpath = xpath }, null, getTicket);
                Log.Debug($"Successfully retrieved all app details from the device");
                // Used only to decide whether a change is needed; the write template is the
                // original state, not this one.
                XDocument doc = XDocument.Parse(uiConfigurationState);

                if (NeedsPlacementChange(doc, appId, iconPlacementPriority))
                {
                    // A false here means the placement failure was already reported, so Execute
                    // returns without adding more.
                    if (!TryUpdateAppPosition(doc, appId, iconPlacementPriority, originalUIConfigurationServiceState, out stepResult))
                    {
                        return true;
                    }                  
                }
                else
                {
                    Log.Debug($"Icon already in requested position.");
                    // Success is reported without any write when the app already holds the
                    // requested end.
                    AddResultDetails(true, iconPlacementPriority, string.Empty);
                }
            }
            catch (Exception e)
            {
                // Any exception from the REST calls or XML parsing is reported as a failed
                // placement and logged at info level; the step does not fail.
                var reason = $"Icon placement exception, exceptionType={e.GetType().Name}, message={e.Message}";
                AddResultDetails(false, iconPlacementPriority, reason);
                Log.Info(reason);
            }
            return true;
        }

        /// <summary>
        /// The checks run in order and the first one that fails decides: missing priority, unknown
        /// priority, missing appId, missing original state. Only a missing priority returns without
        /// result details, which makes it a silent no-op. The casts throw InvalidCastException for
        /// a present non-string value, and this call runs outside Execute's try.
        /// </summary>
        bool TryGetParameters(out string appId, out string iconPlacementPriority, out string originalUIConfigurationServiceState)
        {
            Pipeline.Parameters.TryGetValue("appId", out object result);
            Pipeline.Parameters.TryGetValue("iconPlacementPriority", out object iconPlacementPriorityValue);
            Pipeline.Parameters.TryGetValue("originalUIConfigurationServiceState", out object originalUIConfigurationServiceStateValue);

            appId = (string)result;
            iconPlacementPriority = (string)iconPlacementPriorityValue;
            originalUIConfigurationServiceState = (string)originalUIConfigurationServiceStateValue;

            if (String.IsNullOrEmpty(iconPlacementPriority))
            {
                return false;
            }

            if(iconPlacementPriority != HighestPriorityPlacement && iconPlacementPriority != LowestPriorityPlacement)
            {
                var reason = $"Unexpected iconPlacementPriority '{iconPlacementPriority}'. Expected HighestPriorityPlacement or LowestPriorityPlacement.";
                AddResultDetails(false, iconPlacementPriority, reason);
                Log.Error(reason);
                return false;
            }

            if (String.IsNullOrEmpty(appId))
            {
                var reason = "Missing required param 'appId'";
                AddResultDetails(false, iconPlacementPriority, reason);
                Log.Error(reason);
                return false;
            }

            if (String.IsNullOrEmpty(originalUIConfigurationServiceState))
            {
                var reason = "Missing original UIConfigurationService state. Will not attempt to change icon placement";
                AddResultDetails(false, iconPlacementPriority, reason);
                Log.Warn(reason);
                return false;
            }

            return true;
        }

        bool TryUpdateAppPosition(XDocument uiConfigurationStateAfterInstall, string appId, string iconPlacementPriority, string originalUIConfigurationServiceState, out object stepResult)
        {
            stepResult = null;

            // Frame payload uses the original eSolutionState as a template to maintain writability and then restructures the xml to place the app in the desired location. 
            // uiConfigurationState is the state coming back from the device after install. This state is NOT writable and needs to be handled with the template
            var payload = FramePayload(uiConfigurationStateAfterInstall, appId, iconPlacementPriority, originalUIConfigurationServiceState);
            // payload will be null if the app is not installed
            if(payload != null)
            {
                XElement uiConfigurationService = payload.Root;

                // The write is followed by a fresh read, so placement is judged by what the device
                // reports afterwards.
                XmlRestManager.SetXmlRestValueNow(Pipeline, Url, new XmlSelectionParams() { Xpath = xpath }, new HttpRequestOptions() { Flags = HttpRequestOptions.OptionFlags.AlwaysSet | HttpRequestOptions.OptionFlags.DisableSetVerify }, getTicket, setTicket, uiConfigurationService.ToString());
                XDocument uiConfigurationStateModified = XDocument.Parse(XmlRestManager.GetXmlRestValue(Pipeline, Url, new XmlSelectionParams() { Xpath = xpath }, null, getTicket));
                // Right now, setting the value does not throw a fault, but, if it did, we can "ignore" it here
                if (NeedsPlacementChange(uiConfigurationStateModified, appId, iconPlacementPriority))
                {
                    // A failed check goes to the paging fallback. If that also fails, it has
                    // already reported the failure, and returning false keeps Execute from adding
                    // a second report.
                    if(!HandlePlacementFailure(uiConfigurationStateModified, appId, iconPlacementPriority, originalUIConfigurationServiceState))
                    {
                        return false;
                    }                   
                }
                // The step result is the payload XML sent by this method's write, not the state
                // read back.
                stepResult = uiConfigurationService.ToString();
                AddResultDetails(true, iconPlacementPriority, string.Empty);
            }
            else
            {
                var reason = $"Application '{appId}' not installed";
                AddResultDetails(false, iconPlacementPriority, reason);
                Log.Warn(reason);
            }
            return true;
        }

        /// <summary>
        /// Only a paged original layout with LowestPriorityPlacement gets a second attempt; every
        /// other combination reports failure and returns false. If the retry payload is null, or
        /// the retry succeeds, this returns true and the caller reports success.
        /// </summary>
        bool HandlePlacementFailure(XDocument newUIConfigurationStateAfterFirstPlacementAttempt, string appId, string iconPlacementPriority, string originalUIConfigurationServiceState)
        {
            if (IsPaged(originalUIConfigurationServiceState))
            {
                if (iconPlacementPriority == LowestPriorityPlacement)
                {
                    // Paging may prevent icon from showing up at the end, try the "add new page" trick
                    var payloadWithNewPage = FramePayload(newUIConfigurationStateAfterFirstPlacementAttempt, appId, iconPlacementPriority, originalUIConfigurationServiceState, addNewPage: true);
                    if (payloadWithNewPage != null)
                    {
                        XElement uiConfigurationServiceWithNewPage = payloadWithNewPage.Root;
                        XmlRestManager.SetXmlRestValueNow(Pipeline, Url, new XmlSelectionParams() { Xpath = xpath }, new HttpRequestOptions() { Flags = HttpRequestOptions.OptionFlags.AlwaysSet | HttpRequestOptions.OptionFlags.DisableSetVerify }, getTicket, setTicket, uiConfigurationServiceWithNewPage.ToString());
                        XDocument uiConfigurationStateWithNewPageModified = XDocument.Parse(XmlRestManager.GetXmlRestValue(Pipeline, Url, new XmlSelectionParams() { Xpath = xpath }, null, getTicket));
                        if (NeedsPlacementChange(uiConfigurationStateWithNewPageModified, appId, iconPlacementPriority))
                        {
                            var reason = $"Failed to place icon for appId '{appId}' using iconPlacementPriority={iconPlacementPriority}";
                            AddResultDetails(false, iconPlacementPriority, reason);
                            Log.Warn(reason);
                            return false;
                        }
                    }
                }
                else
                {
                    var reason = $"Failed to place icon for appId '{appId}' using iconPlacementPriority={iconPlacementPriority}";
                    AddResultDetails(false, iconPlacementPriority, reason);
                    Log.Warn(reason);
                    return false;
                }
            }
            else
            {
                var reason = $"Failed to place icon for appId '{appId}' using iconPlacementPriority={iconPlacementPriority}";
                AddResultDetails(false, iconPlacementPriority, reason);
                Log.Warn(reason);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only access points whose Visible element is exactly "true" count. This returns true when
        /// another app holds the requested end, or when no app is visible (a null id differs from
        /// appId), and false for any priority string other than the two constants.
        /// </summary>
        static bool NeedsPlacementChange(XDocument doc, string appId, string iconPlacementPriority)
        {
            // only check visible app
            var accessPoints = doc.Descendants(XName.Get("AccessPoint", accessUrl)).ToList();
            var visibleAppFirst = accessPoints.FirstOrDefault(ap => (string)ap.Element(XName.Get("Visible", accessUrl)) == "true");
            var visibleAppLast = accessPoints.LastOrDefault(ap => (string)ap.Element(XName.Get("Visible", accessUrl)) == "true");

            var visibleAppFirstId = visibleAppFirst?.Element(XName.Get("Identifier", accessUrl))?.Value;
            var visibleAppLastId = visibleAppLast?.Element(XName.Get("Identifier", accessUrl))?.Value;

            if (iconPlacementPriority == HighestPriorityPlacement)
            {
                if(visibleAppFirstId != appId)
                {
                    return true;
                }
            }
            if (iconPlacementPriority == LowestPriorityPlacement)
            {
                if (visibleAppLastId != appId)
                {
                    return true;
                }
            }            
            return false;
        }

        /// <summary>
        /// Records the outcome as three string entries: the success flag in lower case ("true" or
        /// "false"), the priority as given, and the reason, which is empty on success.
        /// </summary>
        void AddResultDetails(bool iconPlaceChange, object iconPlacementPriority, string reason)
        {
            var utilities = new Dictionary<string, string>()
            {
                { "IconPriorityPlacementSucceeded", iconPlaceChange.ToString().ToLowerInvariant() ?? "" },
                { "IconPriorityPlacement", $"{iconPlacementPriority}" },
                {  "IconPriorityPlacementReason", reason ?? string.Empty}
            };
            foreach (var utility in utilities)
            {
                Pipeline.ConfigItemResponse.ResultDetails.Add(utility.Key, utility.Value);
            }
        }

        /// <summary>
        /// Builds the write payload on the original state, since the post-install state is not
        /// writable. The app's element is taken from doc and placed at the front or back of the
        /// original access-point list. Its PageNumber is set on the element inside doc itself, so
        /// the caller's document changes too. Returns null when the app is absent from doc; an app
        /// missing only from the original list is simply added.
        /// </summary>
        public static XDocument FramePayload(XDocument doc, string appId, string iconPlacement, string originalUIConfigurationState, bool addNewPage = false)
        {
            XDocument originalState = XDocument.Parse(originalUIConfigurationState);
            List<XElement> originalAccessPointsResource = originalState.Descendants(XName.Get("AccessPoint", accessUrl)).ToList();
            XElement appToMoveInOriginalState = originalAccessPointsResource.FirstOrDefault(ap => (string)ap.Element(XName.Get("Identifier", accessUrl)) == appId);

            List<XElement> newAccessPointsResource = doc.Descendants(XName.Get("AccessPoint", accessUrl)).ToList();
            XElement appToMoveInNewState = newAccessPointsResource.FirstOrDefault(ap => (string)ap.Element(XName.Get("Identifier", accessUrl)) == appId);
            Log.Debug($"Extracted the requested access point: {appToMoveInNewState}");
            if (appToMoveInNewState != null)
            {
                if (appToMoveInOriginalState != null)
                {
                    // remove the app from the original place
                    var isAppRemoved =  originalAccessPointsResource.Remove(appToMoveInOriginalState);
                }
                XElement pageNumber = appToMoveInNewState?.Element(XName.Get("PageNumber", accessUrl));
                if (pageNumber != null)
                {
                    if (iconPlacement == LowestPriorityPlacement)
                    {
                        // Apps without a PageNumber cast to null and Max skips them. With no page
                        // numbers at all Max returns null and the page becomes 1; pages 1, 2 and 3
                        // give 3, or 4 with addNewPage.
                        int maxPageNumber = originalAccessPointsResource.Select(ap => (int?)ap.Element(XName.Get("PageNumber", accessUrl))).Max() ?? 1;
                        if (addNewPage)
                        {
                            maxPageNumber++;
                        }
                        pageNumber.Value = maxPageNumber.ToString();
                    }
                    if(iconPlacement == HighestPriorityPlacement)
                    {
                        pageNumber.Value = "1";
                    }
                }
                if(iconPlacement == HighestPriorityPlacement)
                {
                    originalAccessPointsResource.Insert(0, appToMoveInNewState);
                    Log.Debug($"Making appId '{appId}' the first visible app");
                }
                else
                {
                    originalAccessPointsResource.Add(appToMoveInNewState);
                    Log.Debug($"Making appId '{appId}' the last visible app");
                }

                // If the original state has no AccessPoints element, it is returned with no
                // change, since the reordering above only touched the list.
                var accessPoints = originalState.Descendants(XName.Get("AccessPoints", accessUrl)).FirstOrDefault();
                if (accessPoints != null)
                {
                    accessPoints.RemoveNodes(); // remove the nodes temporarily to avoid duplications in the XML
                    // RemoveNodes detached the original elements first, so Add attaches them in
                    // the new order. The element from doc still has a parent, so LINQ to XML adds
                    // a copy of it, which carries the updated page number.
                    accessPoints.Add(originalAccessPointsResource);
                }
                return originalState;
            }
            return null;
        }

        /// <summary>
        /// A layout counts as paged when any original access point has a PageNumber element; the
        /// original state is parsed again on each call.
        /// </summary>
        bool IsPaged(string originalUIConfigurationServiceState)
        {
            // devices with more than however many apps would like will get paged and assoc attributes are added by the device
            return XDocument.Parse(originalUIConfigurationServiceState).Descendants(XName.Get("AccessPoint", accessUrl)).ToList().Any(ap => ap.Element(XName.Get("PageNumber", accessUrl)) != null);
        }
    }
}
