/*
 * Signs in to a device's embedded web server over HTTPS by reading and posting its sign-in form.
 * TrySignIn first GETs the sign-in page through TryCheckSignInOptions, which collects the offered
 * sign-in agents, the local account names, the Windows domains and the CSRF token. It then picks
 * the local, Windows or LDAP method in that order and builds a form-encoded body that
 * TryGenericSignIn POSTs before inspecting where the device lands. One CookieContainer carries the
 * session through every request and is handed back to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using HtmlAgilityPack;
using FutureSmartEws.Settings.SignIn;
using EapNetworkLib;

namespace FutureSmartEws.Client
{
  public class FutureSmartEwsClient
  {
    public const string CONST_Csrf_TokenId = "CSRFToken";
    private const string SignInPath = "/hp/device/SignIn/Index";
    private const string DeviceStatusPath = "/hp/device/DeviceStatus/Index";

    /// <summary>
    /// Used both as the host of every request URL and in an exact comparison with the response
    /// host, so it must be a bare host name or IP address without scheme or port.
    /// </summary>
    private readonly string address;

    internal string Username { get; set; }
    internal string Password { get; set; }

    internal bool IgnoreCertificateErrorsAndWarnings { get; private set; }
    internal TimeSpan Timeout { get; private set; }

    // Method to find the CSRF token in Html page - or a token by name that's passed as parameter
    private static string GetCsrfToken( HtmlNode htmlnode, string tokenidoverride )
    {
      // Returns the value of the first input whose id equals the token id (CSRFToken unless
      // overridden) and whose type is exactly hidden, or null when there is none.
      string TokenId = CONST_Csrf_TokenId;
      if( tokenidoverride != null )
      {  // override the token id by the one that's provided
        TokenId = tokenidoverride;
      }
      IEnumerable<HtmlNode> csrfTokenInput =
          htmlnode.Descendants("input")
          .Where(input => input.Id == TokenId && input.GetAttributeValue("type", "[NOMATCH]") == "hidden");
      string csrfToken = null;
      if (csrfTokenInput.Count() > 0)
      {
        csrfToken = csrfTokenInput.First().Attributes["value"].Value.ToString();
      }
      return csrfToken;
    }


    public FutureSmartEwsClient(string ip, string userName, string password)
    {
      this.address = ip;
      Username = userName;
      Password = password;

      EapWebClientFactory.Create(ip, null, null);
    }

    // Signs in with the first sign-in method offered by the device that accepts the user name.
    public bool TrySignIn(out CookieContainer cookies, out Exception exception)
    {
      // A fresh container on each call means every attempt starts a new session, and on success it
      // holds the session cookies for the caller's later requests.
      cookies = new CookieContainer();
      string csrftoken;
      AllowableSignInOptions options = TryCheckSignInOptions(cookies, out csrftoken, out exception);

      if (exception != null) { return false; }

      // The order matters: 'admin' goes to the local method when it is offered, even if LDAP is
      // offered too. LDAP accepts any name, so the throw below is reached only when LDAP is not
      // offered.
      if (options.LocalUsernameAcceptable(Username))
      {
        return TryLocalAdminSignIn(cookies, options.LocalAccounts, csrftoken, out exception);
      }
      else if (options.WindowsUsernameAcceptable(Username))
      {
        return TryWindowsSignIn(cookies, options.WindowsDomains, csrftoken, out exception);
      }
      else if (options.LdapUsernameAcceptable(Username))
      {
        return TryLdapSignin(cookies, csrftoken, out exception);
      }
      else
      {
        // This case throws rather than returning false, and the local path can also throw
        // NotImplementedException.
        throw new EapUnauthorizedAccessException("Cannot find a valid sign-in option for username ");
      }
    }

    // This function checks the supported signin methods.  It uses the SignIn page, looking for valid possible options such as local, ldap, windows.
    // It returns the csrf token that is needed for the post
    private AllowableSignInOptions TryCheckSignInOptions(CookieContainer cookies, out string csrftoken, out Exception exception)
    {
      // here is the return value
      csrftoken = null;
      exception = null;
      AllowableSignInOptions options = new AllowableSignInOptions
      {
        LocalAccounts = new string[0],
        WindowsDomains = new string[0]
      };
      // this is the body of the html - to get the csrf token from the signin page html body
      HtmlDocument htmlBody = null;
      // A network error, a page with no usable method or a parse problem all end as one exception,
      // with the cause as its inner exception.
      try
      {
        htmlBody = new HtmlDocument();
        HttpWebRequest request = GetDefaultWebRequest(SignInPath);
        request.Method = "GET";
        request.CookieContainer = cookies;

        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        {
          using (Stream stream = response.GetResponseStream())
          {
            using (StreamReader reader = new StreamReader(stream))
            {
              String streamString = reader.ReadToEnd();
              htmlBody.LoadHtml(streamString);
            }
          }
        }
        // at this point we got the html of the signin page and we can now look for the various signin options
        IEnumerable<HtmlNode> options_descendants = htmlBody.DocumentNode.Descendants("option").Where(option => option.ParentNode.GetAttributeValue("id", "[NOMATCH]") == "agentIdSelect" && option.ParentNode.OriginalName.ToLower() == "select");
        foreach (HtmlNode node in options_descendants)
        {
          String possible_value = node.Attributes["value"].Value;
          switch (possible_value)
          {
            // hp_EmbeddedPin_v1 - means we're allowing local admin signin
            case "hp_EmbeddedPin_v1":
              options.Local = true;
              options.LocalAccounts = GetLocalAccountDropDowns(htmlBody.DocumentNode);
              break;
            case "hp_EmbeddedLDAP_v1":
              options.Ldap = true;
              break;
            case "hp_EmbeddedWindows_v1":
              options.Windows = true;
              options.WindowsDomains = GetWindowsDomains(htmlBody.DocumentNode);
              break;
          }
        }
        if (!options.AnyAvailable()) { throw new Exception("No sign-in methods detected."); }

        // get the CSRF Token for the sign-in post
        csrftoken = GetCsrfToken(htmlBody.DocumentNode, null);
      }
      catch (Exception ex)
      {
        exception = new Exception("Unable the read the sign-in options.", ex);
      }
      return options;
    }

    /// <summary>
    /// True only when the status is 200 or 302, the final URL is on the expected host and off the
    /// sign-in page, and the landing page has no DynamicSignIn form. A rejected password gives
    /// false with a null exception, while transport or parse errors give false with the exception
    /// set.
    /// </summary>
    private bool TryGenericSignIn(CookieContainer cookies, string poststring, out Exception exception)
    {
      exception = null;
      
      bool isSuccessful, isPinEntryRequired;
      try
      {
        HttpWebRequest signInFormRequest = GetDefaultWebRequest(SignInPath);

        Uri absoluteUri;
        signInFormRequest.CookieContainer = cookies;
        signInFormRequest.Method = "POST";
        signInFormRequest.ContentType = "application/x-www-form-urlencoded";
        string post_content = poststring;  // get the contents of the post

        byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(post_content);
        signInFormRequest.ContentLength = postBytes.Length;
        signInFormRequest.GetRequestStream().Write(postBytes, 0, postBytes.Length);
        using (HttpWebResponse response = (HttpWebResponse)signInFormRequest.GetResponse())
        {
          isSuccessful = (response.StatusCode == HttpStatusCode.Found ||
                          response.StatusCode == HttpStatusCode.OK);
          // ResponseUri is the URL of the final response after any automatic redirects, which is
          // where the device sent the client after the post.
          absoluteUri = response.ResponseUri;
        }

        // Checked before the second request, so the follow-up GET never goes to a different host.
        if (!HasExpectedHost(address, absoluteUri))
        {
          EapLog.EapNetworkLibLog.Warn("The device redirected to a different host, expected host:" + address + ", actual host:" + absoluteUri.Host);
          return false;
        }

        // Landing back on the sign-in path, rather than on device status, means the device
        // rejected the credentials.
        bool redirectedToDeviceStatus = absoluteUri.PathAndQuery.Contains(DeviceStatusPath);
        bool isStillSignInPage = absoluteUri.PathAndQuery.Contains(SignInPath);
        if (!redirectedToDeviceStatus && isStillSignInPage)
        {
          return false;
        }

        // now let's see if there's a PIN sign in
        HttpWebRequest pinSignInFormRequest = GetDefaultWebRequest(absoluteUri.AbsoluteUri);
        pinSignInFormRequest.CookieContainer = cookies;
        pinSignInFormRequest.Method = "GET";

        HtmlAgilityPack.HtmlDocument htmlBody = new HtmlAgilityPack.HtmlDocument();
        using (HttpWebResponse response = (HttpWebResponse)pinSignInFormRequest.GetResponse())
        {
          using (Stream stream = response.GetResponseStream())
          {
            using (StreamReader reader = new StreamReader(stream))
            {
              htmlBody.LoadHtml(reader.ReadToEnd());
            }
          }
        }
        var dynamicForms = htmlBody.DocumentNode.Descendants("form").Where(form => form.GetAttributeValue("id", "[NOMATCH]") == "DynamicSignIn");
        // isPinEntryRequired is true when no form with id DynamicSignIn is present, so a page that
        // still shows that form makes the result false.
        isPinEntryRequired = !dynamicForms.Any();
      }
      catch (Exception ex)
      {
        exception = ex;
        return false;
      }

      return isSuccessful && isPinEntryRequired;
    }

    private bool TryLocalAdminSignIn(CookieContainer cookies, string[] accounts, string csrftoken, out Exception exception)
    {
      exception = null;
      string userName = Username.ToLower();
      string userDropDownItemId;
      // A user name of 'admin' (case ignored) and an AdminItem entry in the PIN drop-down are both
      // required; anything else throws, and TrySignIn does not catch it.
      if (!accounts.Contains("AdminItem") || userName != "admin") // These are the only local accounts that are currently supported.
      {
        throw new NotImplementedException("Have only implemented local admin account support.");
      }
      userDropDownItemId = "AdminItem";
      String poststring = String.Empty;
      if (csrftoken != null) { poststring += "CSRFToken=" + HttpUtility.UrlEncode(csrftoken) + "&"; }
      // Values are URL-encoded, so a password a&b is sent as PasswordTextBox=a%26b, after the
      // optional token field.
      poststring += "agentIdSelect=hp_EmbeddedPin_v1&PinDropDown=" + userDropDownItemId + "&PasswordTextBox=" + HttpUtility.UrlEncode(Password);
      poststring += "&signInOk=Sign+In";
      return TryGenericSignIn(cookies, poststring, out exception);
    }

    private bool TryWindowsSignIn(CookieContainer cookies, string[] domains, string csrftoken, out Exception exception)
    {
      var userStringParse = Username.Split('\\').First().ToLower();
      string domain = null;
      foreach (var d in domains)
      {
        if (d.ToLower() == userStringParse)
        {
          domain = d;
          break;
        }
      }
      if (domain == null)
      {
        exception = new Exception("No valid domain selected");
        return false;
      }

      String poststring = String.Empty;
      if (csrftoken != null) { poststring += "CSRFToken=" + HttpUtility.UrlEncode(csrftoken) + "&"; }
      poststring += "agentIdSelect=hp_EmbeddedWindows_v1&DomainDropDown=" + HttpUtility.UrlEncode(domain) + "&UserNameTextBox=" + HttpUtility.UrlEncode(Username) + "&PasswordTextBox=" + HttpUtility.UrlEncode(Password) + "&&signInOk=Sign+In";
      return TryGenericSignIn(cookies, poststring, out exception);
    }

    private bool TryLdapSignin(CookieContainer cookies, string csrftoken, out Exception exception)
    {
      string poststring = String.Empty;
      if (csrftoken != null) { poststring += "CSRFToken=" + HttpUtility.UrlEncode(csrftoken) + "&"; }
      poststring += "agentIdSelect=hp_EmbeddedLDAP_v1&UserNameTextBox=" + HttpUtility.UrlEncode(Username) + "&PasswordTextBox=" + HttpUtility.UrlEncode(Password);
      poststring += "&signInOk=Sign+In";
      return TryGenericSignIn(cookies, poststring, out exception);
    }

    private static string[] GetLocalAccountDropDowns(HtmlNode htmlbody)
    {
      // Collects the HTML-decoded values of the options under <select id="PinDropDown">, giving an
      // empty array when there is no such list.
      List<string> dropdown_items = new List<string>();
      IEnumerable<HtmlNode> descendants = htmlbody.Descendants("option").Where(option => option.ParentNode.GetAttributeValue("id", "[NOMATCH]") == "PinDropDown" && option.ParentNode.OriginalName.ToLower() == "select");
      foreach (HtmlNode dropdown_item in descendants)
      {
        String item_name = HttpUtility.HtmlDecode(dropdown_item.Attributes["value"].Value);
        dropdown_items.Add(item_name);
      }
      return dropdown_items.ToArray();
    }

    private static string[] GetWindowsDomains(HtmlNode htmlbody)
    {
      List<string> dropdown_items = new List<string>();
      IEnumerable<HtmlNode> descendants = htmlbody.Descendants("option").Where(option => option.ParentNode.GetAttributeValue("id", "[NOMATCH]") == "DomainDropDown" && option.ParentNode.OriginalName.ToLower() == "select");
      foreach (HtmlNode dropdown_item in descendants)
      {
        String item_name = HttpUtility.HtmlDecode(dropdown_item.Attributes["value"].Value);
        dropdown_items.Add(item_name);
      }
      return dropdown_items.ToArray();
    }

    private HttpWebRequest GetDefaultWebRequest(String aPathAndQuery)
    {
      Uri lFullUrl = new Uri(new Uri("https://" + this.address + "/"), aPathAndQuery);

      HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(lFullUrl);
      httpWebRequest.PreAuthenticate = false;
      httpWebRequest.Timeout = 60000;

      return httpWebRequest;

    }

    private bool HasExpectedHost(string hostAddress, Uri signInResponseUrl)
    {
      if (hostAddress.Equals(signInResponseUrl.Host))
        return true;
      else
        return false;
    }
  }

}
