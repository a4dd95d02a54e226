namespace IXVEVO.Ralvidor.Connector.Base
{
	/// <summary>
	/// Holder for a deserialized result payload of type T.
	/// </summary>
	public class RalvidorJsonClientEnumerable<T>
	{
		private T _results;

        public T Results
		{
            get { return _results; }
            set { _results = value; }
		}
	}
}
