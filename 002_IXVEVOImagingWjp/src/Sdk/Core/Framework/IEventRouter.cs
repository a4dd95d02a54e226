using System;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	#region Documentation

	/// <summary>
	/// Describes an object that can route events between event publishers and event
	/// subscribers
	/// </summary>
	#endregion
    public interface IEventRouter
    {
		#region Public Member Functions

		/// <summary>
		/// Indiciates that the specified listener should be notified when an event is published
		/// of the specified type;
		/// </summary>
		/// <param name="listener">The listener to invoke when a published request matches this type</param>
		/// <param name="eventType">The type of event to listen for</param>
		/// <returns>The resulting subscription for the specified listener, which may be unsubscribed in the 
		/// future to stop listening for the event.</returns>
		IEventSubscription SubscribeEvent(IEventListener listener, Type eventType);

		/// <summary>
		/// Indicates that the specified listener should be notified when an event is published
		/// of teh specified type and the filter passes. 
		/// </summary>
		/// <param name="listener">The listener to invoke when a published request matches the type and filter </param>
		/// <param name="eventType">The type of event to listen for</param>
		/// <param name="filter">An event filter to determine which events matching the type will be delivered to the 
		/// listener.</param>
		/// <returns>The resulting subscription for the specified listener, which may be unsubscribed in the 
		/// future to stop listening for the event.</returns>
		IEventSubscription SubscribeEvent(IEventListener listener, Type eventType, EventFilter filter);

		/// <summary>
		/// Removes an event subscription
		/// </summary>
		/// <param name="subscription">The subscription to remove</param>
		void UnsubscribeEvent(IEventSubscription subscription);

		/// <summary>
		/// Removes a matching event subscription
		/// </summary>
		/// <param name="listener">The subscribed listener</param>
		/// <param name="eventType">The subscribed event type</param>
		void UnsubscribeEvent(IEventListener listener, Type eventType);

		/// <summary>
		/// Removes a matching event subscription
		/// </summary>
		/// <param name="listener">The subscribed listener</param>
		/// <param name="eventType">The subscribed event type</param>
		/// <param name="filter">The subscribed event filter</param>
		void UnsubscribeEvent(IEventListener listener, Type eventType, EventFilter filter);

		/// <summary>
		/// Publishes the specified event.
		/// </summary>
		/// <param name="evt">The event to publish</param>
		void PublishEvent(Event evt);
		/// <summary>
		/// Unlike the single-argument overload, this one lets the caller state whether delivery is
		/// synchronous. Listeners receive the same Event either way through IEventListener.OnEvent.
		/// </summary>
		void PublishEvent(Event evt, bool isSynchronous);
		#endregion
    }
}
