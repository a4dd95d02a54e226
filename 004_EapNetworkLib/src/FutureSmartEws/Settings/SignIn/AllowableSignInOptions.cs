/*
 * Records which sign-in agents a device's page offered, along with the local account names and
 * Windows domains it listed. It also decides for each user name whether an agent may be tried.
 */
using System;
using System.Linq;

namespace FutureSmartEws.Settings.SignIn
{
  class AllowableSignInOptions
  {
    internal bool Local { get; set; }
    internal string[] LocalAccounts { get; set; }
    internal bool Windows { get; set; }
    internal string[] WindowsDomains { get; set; }
    internal bool Ldap { get; set; }

    internal AllowableSignInOptions()
    {
      Local = false;
      LocalAccounts = new string[0];
      Windows = false;
      WindowsDomains = new string[0];
      Ldap = false;
    }

    /// <summary>
    /// Local and Windows count only with a non-empty list, and LDAP counts whenever it is offered.
    /// </summary>
    internal bool AnyAvailable()
    {
      var localSign = Local && (LocalAccounts.Length > 0);
      var windowsSign = Windows && (WindowsDomains.Length > 0);
      var ldapSignIn = Ldap;

      return localSign || windowsSign || ldapSignIn;
    }

    internal bool LocalUsernameAcceptable(string username)
    {
      if (!Local) { return false; }
      return (username.ToLower() == "admin");
    }

    internal bool WindowsUsernameAcceptable(string username)
    {
      if (!Windows) { return false; }
      if (!username.Contains('\\')) { return false; }
      var userStringParse = username.Split('\\').First().ToLower();
      foreach (var d in WindowsDomains) 
      {
        if (d.ToLower() == userStringParse) { return true; }
      }
      return false;
    }

    internal bool LdapUsernameAcceptable(string username)
    {
      // The name itself is not checked, so LDAP serves as the fallback after the local and Windows
      // methods.
      if (!Ldap) { return false; }
      return true; // assume any user can try to sign in.
    }
  }
}
