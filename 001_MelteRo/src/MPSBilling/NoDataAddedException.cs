namespace MPSBilling{


    using System;
    /// <summary>
    /// An exception to indicate that files meant to be added to the transfer queue
    /// were not available.
    /// </summary>
    [Serializable]
    public class NoDataAddedException : Exception{
            /// <summary>
            /// Not read anywhere in this class; serialization relies on the Serializable attribute.
            /// </summary>
            private const long serialVersionUID = 3256718502789657654L;
			
            /// <summary>
            /// Returns the error code portion of this <code>NoDataAddedException</code></summary>
            /// <returns> the error code portion of this <code>NoDataAddedException</code> </returns>
            public virtual string Code{
                get{
                // The message is split at the first space; for "E12 file missing" this gives
                // "E12". With no space there is no code and null is returned.
                String text = Message;
                    String code = null;
                    int i = text.IndexOf(' ');
                    if (i != -1){
                        code = text.Substring(0, i);
                    }
                    return (code);
                }
            }

        /// <summary>
        /// Returns the text portion of this <code>NoDataAddedException</code></summary>
        /// <returns> the text portion of this <code>NoDataAddedException</code> </returns>
        public virtual string Verbage{
            get {
                    String text = Message;
                    String verbage = null;
                    // Everything after the first space is the text, so "E12 file missing" gives
                    // "file missing". A message with no space yields null here, not the whole
                    // message.
                    int i = text.IndexOf(' ');
                    if (i != -1){
                        verbage = text.Substring(i + 1);
                    }
                    return (verbage);
            }
            }
			
        /// <summary>
		/// Creates a <code>NoDataAddedException</code>.
        /// </summary>
        public NoDataAddedException():base(){
        }
			
        /// <summary>
        /// Creates a <code>NoDataAddedException</code> with the specified
        /// exception message.
        /// </summary>
        /// <param name="msg"> The exception message. </param>
        public NoDataAddedException(String msg) : base(msg){
        }
    }

}
