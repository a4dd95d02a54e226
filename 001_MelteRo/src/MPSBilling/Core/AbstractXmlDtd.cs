namespace MPSBilling.Core
{
	/// <summary>
	/// An abstract class for building a DTD as a string.
	/// </summary>
	/// <seealso cref="EventLogRequestDtd"/>
	public abstract class AbstractXmlDtd
	{
		/// <summary>
		/// The string representation of the dtd name.
		/// </summary>
		protected internal virtual string DocType { get; set; }

		/// <summary>
		/// The built string representation of the xml <code>DTD</code>
		/// </summary>
		protected internal virtual string DtdValue { get; set; }

		/// <summary>
		/// The object type name in string form.
		/// </summary>
		public virtual string ObjectType
		{
			get { return DocType; }
		}

		/// <summary>
		/// Wraps DtdValue in an internal DOCTYPE named by DocType, e.g. "&lt;!DOCTYPE
		/// EventLogRequest [ ... ]&gt;".
		/// </summary>
		public string ToXmlString()
		{
			return "<?xml version='1.0' ?>" + "<!DOCTYPE " + DocType + " [" + this.DtdValue + " ]>";
		}
	}
}
