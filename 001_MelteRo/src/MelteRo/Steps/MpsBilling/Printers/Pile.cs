/*
 * Collects TrackedInfo items in a lazily created, synchronized list and walks them with one shared
 * enumerator. hasMoreElements moves the cursor and nextElement only reads it, so each nextElement
 * call must follow a hasMoreElements call that returned true.
 */
using System;
using System.Collections;

namespace MelteRo.Steps.MpsBilling.Printers
{
    public class Pile
    {
        protected internal ArrayList _infoTable;
        protected internal IEnumerator _enum;

        public virtual void addElement(TrackedInfo pageCounts)
        {
            createInfoTableIfNeeded();
            _infoTable.Add(pageCounts);
        }

        public virtual void resetIterator()
        {
            _enum = _infoTable == null ? null : _infoTable.GetEnumerator();
        }

        public virtual bool hasMoreElements()
        {
            if (_infoTable == null)
                return false;

            if (_enum == null)
                resetIterator();

            // If an element is added after the enumerator exists, this MoveNext throws, so call
            // resetIterator after adding.
            return _enum.MoveNext();
        }

        public virtual TrackedInfo nextElement()
        {
            if (_infoTable == null)
                throw new ArgumentOutOfRangeException();

            if (_enum == null)
                resetIterator();

            return (TrackedInfo)_enum.Current;
        }

        private void createInfoTableIfNeeded()
        {
            if (_infoTable == null)
            {
                _infoTable = ArrayList.Synchronized(new ArrayList(10));
            }
        }
    }
}
