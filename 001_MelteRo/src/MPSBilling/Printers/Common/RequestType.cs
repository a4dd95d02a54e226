namespace MPSBilling.Printers.Common
{
  /// <summary>
  /// The protocol used for a usage request.
  /// </summary>
  public enum RequestType
  {
    /// <summary>
    /// None means no protocol was chosen.
    /// </summary>
    None,
    Snmp,
    Ledm,
    Ws
  }
}
