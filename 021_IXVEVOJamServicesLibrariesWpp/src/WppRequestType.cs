namespace IXVEVO.JamServices.Libraries.Wpp
{
    /// <summary>
    /// Which of the device's local web servers a databridge request is for; sent as the x-hp-request-type header.
    /// </summary>
    internal enum WppRequestType
    {
        Http,
        Https
    }
}
