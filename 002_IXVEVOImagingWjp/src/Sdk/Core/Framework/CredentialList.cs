using System;
using System.Collections.ObjectModel;

namespace IXVEVO.Imaging.Wjp.Sdk.Core.Framework
{
    /// <summary>
    /// Contains a list of <see cref="Credential"/>s which maybe be protected for multithreaded
    /// access.
    /// </summary>
    [Serializable]
    public class CredentialList : Collection<Credential>
    {
        /// <summary>
        /// Property for synchronizatio on this list of credentials
        /// </summary>
        public object SyncRoot
        {
            // Locking uses the list itself, so code that locks the list directly and code that
            // locks SyncRoot exclude each other.
            get { return this; }
        }
        /// <summary>
        /// Provides a list optimized by appending at the front of the list rather than the end, useful
        /// when building a list which will be searched, so that newly added credentials are searched
        /// before older credentials
        /// </summary>
        /// <param name="value"></param>
        public void AddToHead(Credential value)
        {
            // Insert at 0 shifts every element, so each add is O(n).
            Insert(0, value);
        }

        /// <summary>
        /// Produces a list of credentials which are marked for prompting
        /// </summary>
        /// <returns></returns>
        public CredentialList GetPromptList()
        {
            // The new list shares the same Credential objects as this one.
            CredentialList newCl = new CredentialList();
            foreach (Credential c in this)
            {
                if (c.State == CredentialState.Prompt)
                    newCl.Add(c);
            }
            return newCl;
        }
    }
}
