/*
 * Declares an asset record with string attributes, one string value and keyed tracked elements.
 */
namespace MPSBilling
{
	public interface IAssetInfo
	{
		string getAttribute(string key);
		void  setAttribute(string key, string value_Renamed);
		string Value {get; set;}
		TrackedInfo getElement(string key);
		void setElement(string key, object value_Renamed);
	}
}
