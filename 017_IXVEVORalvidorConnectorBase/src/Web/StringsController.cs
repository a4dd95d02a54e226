using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Plugins;
using IXVEVO.Ralvidor.Connector.WebUI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Description;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    [RoutePrefix("api/strings")]
    public class StringsController : BaseInternalController
    {
        #region Constants

        private const string filePrefix = "IXVEVO.Ralvidor.Connector.WebUI";

        #endregion

        #region Fields

        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(StringsController));

        #endregion

        #region Constructors

        public StringsController() : base()
        {

        }

        #endregion

        #region Properties

        #endregion

        #region Methods
        
        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("")]
        [AllowAnonymousAccess]
        /// <summary>
        /// Return an enumeration of application strings idenitied by a <c>code</c> or <c>key</c>.
        /// </summary>
        public IDictionary<string, string> Get()
        {
            // Returned as-is when there are no headers or no assembly, so the caller gets an empty
            // dictionary rather than an error.
            var strings = new Dictionary<string, string>();

            if (Request.Headers == null)
            {
                return strings;
            }

            // Only the first Accept-Language entry is used, and quality values are not compared.
            // Its text keeps any quality suffix, so "zh-TW;q=0.8" misses the exact "zh-TW" check
            // and maps to "zh-Hans" through its first two letters.
            var acceptLanguage = Request.Headers.AcceptLanguage.FirstOrDefault();
            var localeCode = GetBestLanguageMatch(acceptLanguage != null ? acceptLanguage.ToString() : "en");

            // The string files are embedded resources of the assembly holding FileSystem, named
            // prefix + ".app.strings.<code>.json".
            var assembly = Assembly.GetAssembly(typeof(FileSystem));
            // If assembly is null, then we can't load any app strings,
            // so return an empty dictionary.
            if (assembly == null)
            {
                return strings;
            }
            try
            {
                // Always load the english file for all cases
                using (var reader = new StreamReader(assembly.GetManifestResourceStream(filePrefix + ".app.strings.en.json")))
                {
                    string fileContent = reader.ReadToEnd();
                    // The do-everything return object will be based off of the localized content with embedded english "fallback" content.
                    strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(fileContent);
                }

                // Minor optimization, if English was requested.
                if (localeCode != "en")
                {
                    // The localized file is laid over the English set. For example, English
                    // {a:"Hi", b:"Bye"} with German {a:"Hallo"} gives {a:"Hallo", b:"Bye"}, and
                    // keys found only in the localized file are added.
                    using (var reader = new StreamReader(assembly.GetManifestResourceStream(filePrefix + ".app.strings." + localeCode + ".json")))
                    {
                        string fileContent = reader.ReadToEnd();
                        var localizedStrings = new Dictionary<string, string>(JsonConvert.DeserializeObject<Dictionary<string, string>>(fileContent));

                        foreach (string key in localizedStrings.Keys)
                        {
                            if (strings.ContainsKey(key))
                            {
                                strings[key] = localizedStrings[key];
                            }
                            else
                            {
                                strings.Add(key, localizedStrings[key]);
                            }
                        }
                    }
                }
            }
            catch (OutOfMemoryException ex)
            {
                // Only OutOfMemoryException is caught here. The caller then gets whatever was
                // built so far, which may be English only. Any other exception propagates.
                Tracer.CriticalMsg("Out of memory exception encountered in StringsController: " + ex.Message);
                return strings;
            }
            return strings;
        }

        /// <summary>
        /// Maps a requested language to a supported locale code.
        /// </summary>
        /// <param name="requestedLang">The requested language.</param>
        private static string GetBestLanguageMatch(string requestedLang)
        {
            string localeCode = "en";
            string language = "";

            // Input shorter than two characters leaves language empty, which falls through to the
            // default "en".
            if (requestedLang.Length >= 2)
            {
                language = requestedLang.Substring(0, 2);
            }

            // look for supported region/culture specific locales first.
            // at this time, only chinese "simplified" or "traditional" is supported.
            if (requestedLang == "zh-TW")
            {
                localeCode = "zh-Hant";
                return localeCode;
            }
            else if (requestedLang == "zh-CN")
            {
                localeCode = "zh-Hans";
                return localeCode;
            }

            // The match is ordinal and case-sensitive, so "DE-de" is not matched here and falls
            // back to "en".
            switch (language)
            {
                case "de":
                    localeCode = "de";
                    break;

                case "en":
                    localeCode = "en";
                    break;

                case "es":
                    localeCode = "es";
                    break;

                case "fr":
                    localeCode = "fr";
                    break;

                case "it":
                    localeCode = "it";
                    break;

                case "ja":
                    localeCode = "ja";
                    break;

                case "ko":
                    localeCode = "ko";
                    break;

                case "pt":
                    localeCode = "pt";
                    break;

                case "ru":
                    localeCode = "ru";
                    break;

                // A bare "zh" or any Chinese region other than TW and CN gets Simplified.
                case "zh":
                    localeCode = "zh-Hans";
                    break;
                default:
                    localeCode = "en";
                    // An unsupported language is logged but still served English rather than
                    // failing the request.
                    Tracer.ErrorMsg("Could not load translated strings for unsupported language code: " + requestedLang);
                    break;
            }

            return localeCode;
        }


        #endregion
    }
}
