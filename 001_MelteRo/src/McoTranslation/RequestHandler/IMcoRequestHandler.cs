using McoTranslation.Message;

namespace McoTranslation.RequestHandler
{
    /// <summary>
    /// Handles one kind of MCO request and builds its response.
    /// </summary>
    public interface IMcoRequestHandler
    {
        IResponse GetResponse();
    }
}
