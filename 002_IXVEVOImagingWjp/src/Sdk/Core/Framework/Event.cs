namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    using System;
    using System.Collections.Specialized;
    
    /// <summary>
    /// Basic container class for holding arbitrary events.
    ///	Event consists of 'name' = 'value' pairs, which can be accessed via a HybridDictionary
    /// </summary>
    [Serializable]
    public class Event
    {
        /// <summary>
        /// Constructor to create an <see cref="Event"/> object.
        /// </summary>
        public Event()
        {
            // true makes keys case-insensitive, so "Name" and "name" refer to the same attribute.
            this.dictionary = new HybridDictionary(true);
            this.timeStamp = DateTime.Now;
        }

        /// <summary>
        /// Index enumerator
        /// </summary>
        /// <param name="key">Key into dictionary of values</param>
        /// <returns>value</returns>
		public string this[string key]
		{
			get
			{
				// A non-string value reads back as null.
				return this.dictionary[key] as string;
			}
			set
			{
				this.dictionary[key] = value;
			}
		}

        /// <summary>
        /// Returns the creation time for this event.
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                return this.timeStamp;
            }
        }

        #region fields
        private HybridDictionary dictionary;
		
        private DateTime timeStamp;
        #endregion
    }
}
