namespace MPSBilling
{

	using MPSBilling.DeviceControl.History;

	/// <summary>
	/// This is the type of structure for storing <code>TrackedInfo</code>s.</summary>
	/// <seealso cref="TrackedInfo"/>
	public class Pile
	{
		/// <summary>
		/// Default constructor. This does nothing.
		/// </summary>
		public Pile()
		{
		}

		/// <summary>
		/// This adds a <code>TrackedInfo</code> to this
		/// <code>Pile</code>
		/// <para>
		/// This method creates a list that stores the
		/// <code>TrackedInfo</code> objects, if one is needed.
		/// 
		/// </para>
		/// </summary>
		/// <param name="pageCounts"> <code>TrackedInfo</code> to add. </param>
		public virtual void addElement(TrackedInfo pageCounts)
		{
			createInfoTableIfNeeded();

			// Elements keep insertion order; duplicates and null are stored as given.
			_infoTable.Add(pageCounts);
		}

		/// <summary>
		/// This resets the iterator to the first <code>TrackedInfo</code> in
		/// this <code>Pile</code>. If this <code>Pile</code> is empty,
		/// the next call to the method <code>hasMoreElements()</code> will
		/// return <code>false</code>.
		/// </summary>
		public virtual void resetIterator()
		{
			if (_infoTable == null)
			{
				_enum = null;
				return;
			}

		   _enum = _infoTable.GetEnumerator();
		}

		/// <summary>
		/// This returns <code>true</code> if there are more
		/// <code>TrackedInfo</code>s left in this <code>Pile</code>.
		/// Otherwise, <code>false</code> is returned.
		/// 
		/// </summary>
		/// <returns> <code>true</code> if there are more
		/// <code>TrackedInfo</code>s left in this <code>Pile</code>.
		/// Otherwise, <code>false</code> is returned. </returns>
		/// <seealso cref="resetIterator"/>
		/// <seealso cref="nextElement"/>
		public virtual bool hasMoreElements()
		{
			if (_infoTable == null)
			{
				return false;
			}
			if (_enum == null)
			{
				resetIterator();
			}
			// MoveNext both tests and advances, so each call moves one element on; calling this
			// twice skips an element, and nextElement only reads the current one.
			return _enum.MoveNext();
		}

		/// <summary>
		/// This returns the next <code>TrackedInfo</code> in this
		/// <code>Pile</code>.
		/// 
		/// </summary>
		/// <returns> the next <code>TrackedInfo</code> in this
		/// <code>Pile</code>. </returns>
		/// <exception cref="System.ArgumentOutOfRangeException"> if this <code>Pile</code> is empty
		/// (i.e. the method <code>hasMoreElements()</code> will return
		/// <code>false</code>. </exception>
		/// <seealso cref="hasMoreElements"/>
		public virtual TrackedInfo nextElement()
		{
			if (_infoTable == null)
			{
				// A Pile that never had an element added has no list, and this is reported as out
				// of range.
				throw new System.ArgumentOutOfRangeException();
			}
			if (_enum == null)
			{
				resetIterator();
			}

			// Current is only valid after a MoveNext that returned true, so hasMoreElements must
			// be called first. Adding an element after the enumerator was taken makes later
			// MoveNext calls throw until resetIterator is called.
			return (TrackedInfo)_enum.Current;
		}

		/// <summary>
		/// This creates list of <code>TrackedInfo</code> if needed.
		/// </summary>
		private void createInfoTableIfNeeded()
		{
			if (_infoTable == null)
			{
					// The synchronized wrapper makes single Add calls thread-safe, but walking it
					// through _enum is not guarded.
					_infoTable = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList (10));
			}
		}


			protected internal System.Collections.ArrayList  _infoTable;
			protected internal System.Collections.IEnumerator       _enum;

	}

}
