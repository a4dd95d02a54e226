namespace IXVEVO.JamServices.Libraries.Wpp
{
    public enum EntityUriResponseStatus
    {
        Found,
        NotFound,
        Failed
    }
}
