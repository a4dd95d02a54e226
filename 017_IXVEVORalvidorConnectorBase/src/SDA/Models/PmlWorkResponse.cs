namespace IXVEVO.Ralvidor.Connector.Base.SDA.Models
{
    /// <summary>
    /// An agent's answer to a PML request.
    /// </summary>
    public class PmlWorkResponse : WorkResponse
    {
    }
}
