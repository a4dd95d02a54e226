/*
 * IRequest returns an IResponse directly. IRequestAsync's Task carries no value, so its result is
 * read through GetRequestedMcoDeviceResponse.
 */
using System.Threading;
using System.Threading.Tasks;

namespace McoTranslation.Message
{
    public interface IRequest
    {
        IResponse GetResponse();
    }

    public interface IRequestAsync
    {
        Task GetResponseAsync();
        Task GetResponseAsync(CancellationToken cancellationToken);
        McoDeviceResponse GetRequestedMcoDeviceResponse();
    }
}
