/*
 * Signals a failed setting verification, and the second constructor also passes the list of
 * settings involved to the base class.
 */
using System;
using System.Collections.Generic;

namespace EapNetworkLib
{
  [Serializable]
  public class EapSettingVerifyException : EapNetworkException
  {
    public EapSettingVerifyException(String message) : base(message) { }
    public EapSettingVerifyException(String message, List<Setting> errorList) : base(message, errorList) { }
  }
}
