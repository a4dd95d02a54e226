/*
 * Pipeline step that fetches raw data from the "url" parameter and parses it as JSON into
 * Androidsupport. It returns the requestedAndroidPlatformEnabled text as the step result. A
 * failure inside the try is logged or ignored and leaves the result as an empty string, and the
 * method then still returns true.
 */
using MelteRo.Pipes;
using EapNetworkLib;
using McoTranslation.Message;
using System;
using Newtonsoft.Json;
using System.Net.Http;

namespace MelteRo.Steps
{
  /// <summary>
  /// Its one property name matches the JSON key that is read.
  /// </summary>
  public class Androidsupport
  {
    public string requestedAndroidPlatformEnabled { get; set; }
  }

  /// <summary>
  /// Check SmartUX Support.
  /// </summary>  
  internal class PipelineStepCheckSmartUXSupport : PipelineStep
  {
    /// <param name="stepResult">The result.</param>
    protected override bool Execute(out object stepResult)
    {
      Pipeline.Parameters.TryGetValue("url", out var objUrl);

      string url = objUrl.ToString();
      string response = string.Empty;
      try
      {
        // If the property is missing or null, ToString throws a NullReferenceException, which the
        // general catch logs, so the result stays empty.
        response = JsonConvert.DeserializeObject<Androidsupport>(NetworkManager.GetRawData(Pipeline, url).Content).requestedAndroidPlatformEnabled.ToString();
      }
      catch (EapUnauthorizedAccessException ex)
      {
        // An unauthorized error is logged only when its message contains "Forbidden"; any other
        // such error is dropped without a log entry.
        if(ex.Message.Contains("Forbidden"))
          Log.ErrorFormat("The details of the error occured: {0}", ex);
      }
      catch (Exception ex)
      {
        Log.ErrorFormat("The details of the error occured: {0}", ex);
      }
      
      stepResult = response;

      return true;
    }
  }
}
