/*
 * Declares the one callback through which a listener receives a RalvidorEvent.
 */
namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    public interface IEventListener
    {
        void OnEvent(RalvidorEvent ralvidorEvent);
    }
}
