/*
 * Describes one registration, pairing a listener with the event Type it wants and an EventFilter,
 * as returned by the router's SubscribeEvent methods.
 */
using System;

namespace IXVEVO.Ralvidor.Common.Code.EventRouter
{
    public interface IEventSubscription
    {
        IEventListener Listener
        {
            get;
        }

        Type EventType
        {
            get;
        }

        EventFilter Filter
        {
            get;
        }
    }
}
