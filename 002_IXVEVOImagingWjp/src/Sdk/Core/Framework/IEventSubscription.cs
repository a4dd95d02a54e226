using System;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	#region Documentation

	/// <summary>
	/// Describes a subscription returned by IEventRouter.SubscribeEvent; it may be passed back to
	/// UnsubscribeEvent to remove exactly this registration.
	/// </summary>
	#endregion
    public interface IEventSubscription
    {
		#region Public Properties

		/// <summary>The listener that is notified</summary>
		IEventListener Listener
		{
			get;
		}

		/// <summary>The type of event listened for</summary>
		Type EventType
		{
			get;
		}

		/// <summary>The filter the event has to pass, or null for every event of the type</summary>
		EventFilter Filter
		{
			get;
		}

		#endregion
    }
}
