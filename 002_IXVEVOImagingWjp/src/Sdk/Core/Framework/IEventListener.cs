namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
	#region Documentation

	/// <summary>
	/// Describes an object that can listen for events
	/// </summary>
	#endregion
    public interface IEventListener
    {
		#region Public Methods

		/// <summary>Called when an event occurs that this object subscribes to</summary>
		/// <param name="evt">The event that occured</param>
		void OnEvent(Event evt);

		#endregion
    }
}
