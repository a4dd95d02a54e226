/*
 * Besides GetResponseAsync, this handler receives a completed client's Guid and ClientResponse
 * through OnClientRequestCompleted.
 */
using MelteRo;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace McoTranslation.RequestHandler
{
    public interface IMcoDevicesRequestHandler : IMcoRequestHandler
    {
        Task GetResponseAsync(CancellationToken cancellationToken);
        void OnClientRequestCompleted(Guid Id, ClientResponse eapResponse);
    }
}
