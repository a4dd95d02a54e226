using System;
using System.Net;
using System.Threading;

namespace IXVEVO.Imaging.Wjp.Communication.Throttle
{
    /// <summary>
    /// This is an address based resource manager. Used to limit the number of
    /// conccurent accesses of a single printer at once. It make no attempt to 
    /// limit the acceses of more than one printer at once.
    /// </summary>
    public class IPThrottle : IThrottle
    {
        /// <summary>
        /// One counting semaphore per address, created with all numAccess slots free.
        /// </summary>
        private class IPSemaphore: IDisposable
        {
            private string ipAddress;
            private Semaphore semaphore;

            public IPSemaphore(string ipAddress, int numAccess)
            {
                this.ipAddress = ipAddress;
                semaphore = new Semaphore(numAccess,numAccess);
            }

            public string IPAddress
            {
                get
                {
                    return ipAddress;
                }
            }

            public Semaphore Semaphore
            {
                get 
                {
                    return semaphore;
                }
            }
            
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
             }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (semaphore != null)
                    {
                        semaphore.Close();
                        semaphore = null;
                    }
                }
            }
        }

        /// <summary>
        /// Keyed by the address string exactly as the caller passes it, so different spellings of
        /// the same address get separate semaphores.
        /// </summary>
        private class SemaphoreDictionary : System.Collections.ObjectModel.KeyedCollection<string, IPSemaphore>
        {
            protected override string GetKeyForItem(IPSemaphore item)
            {
                return item.IPAddress;
            }
        }
    

        #region Constructors

        /// <summary>
        /// COnstructor for the Throttle object.
        /// </summary>
        public IPThrottle()
        {
            semaphores = new SemaphoreDictionary();
            settings = new CommunicationSettings("IPThrottle");
        }
        #endregion


        #region Private Variables
        /// <summary>
        /// Static lock shared by every IPThrottle instance, although each instance has its own
        /// dictionary.
        /// </summary>
        private static object semLock = new object();
        
        private SemaphoreDictionary semaphores;

        private const string throttleConcurrentSetting = "IPThrottle.ThrottleConcurrentAccess";
        private const string throttleTimeout = "IPThrottle.ThrottleWaitTimeout";

        private CommunicationSettings settings;
        private TimeSpan defaultWaitTimeout = new TimeSpan(0, 0, 15);
        private int defaultConcurrentAccess = 3;
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets and sets the current maximum amount of time to wait for semaphore.
        /// </summary>
        public TimeSpan WaitTimeout
        {
            get
            {
                return settings.GetTimeSpanSetting(throttleTimeout, defaultWaitTimeout);
            }

            set
            {
                settings.SetSetting(throttleTimeout, value);
            }
        }

        /// <summary>
        /// The number of concurrent accesses the child implementation will allow.
        /// </summary>
        public int ConcurrentAccess
        {
            get
            {
                return settings.GetIntSetting(throttleConcurrentSetting, defaultConcurrentAccess); 
            }

            set
            {
                settings.SetSetting(throttleConcurrentSetting, value);
            }
        }

        ///<summary>
        /// WaitOne, waits until a slot comes available for the specified resource
        /// or until the WaitTimeout thinks out.
        ///</summary>
        /// <param name="address"> Address to block against</param>
        public void WaitOne(string address)
        {
            WaitOne(address, WaitTimeout);
        }

        /// <summary>
        /// WaitOne, waits until a slot comes available  for the specified resource
        /// or until the timeout thinks out.
        /// </summary>
        /// <param name="address"> address to query access for.</param>
        /// <param name="timeout"> Max amount of time to wait for access.</param>
        public void WaitOne(string address, TimeSpan timeout)
        {
            //Find semaphore corresponding to the resource, or create a new one
            IPSemaphore semaphore;
            lock (semLock)
            {
                if (!semaphores.Contains(address))
                {
                    // ConcurrentAccess is read only when the semaphore is created. Changing the
                    // setting later does not affect addresses already seen.
                    semaphore = new IPSemaphore(address, ConcurrentAccess);
                    semaphores.Add(semaphore);
                }
                else
                {
                    semaphore = semaphores[address];
                }
            }
            //wait for the semaphore until the timeout expires
            try
            {
                // The wait happens outside semLock, so a blocked caller does not stall lookups for
                // other addresses.
                if (!semaphore.Semaphore.WaitOne(timeout, false))
                {
                    throw new TimeoutException("WaitOne() - Waiting for the semaphore for ip: " + address
                    + "timed out");
                }
            }
            catch (AbandonedMutexException e)
            {
                throw new ThrottleException("WaitOne() - Caught AbandonedMutexException", e);
            }
            catch (ObjectDisposedException e)
            {
                throw new ThrottleException("WaitOne() - Caught ObjectDisposedException", e);
            }
        }

        ///<summary>
        /// Release, releases the lock on the resource, from the WaitOne call.
        ///</summary>
        /// <param name="address"> address to release access to.</param>
        public void Release(string address)
        {
            IPSemaphore semaphore;
            lock (semLock)
            {
                if (semaphores.Contains(address))
                    semaphore = semaphores[address];
                else
                    throw new SemaphoreFullException("Release() - Semaphore being released was never created.");
            }
            // Releasing more times than WaitOne succeeded throws SemaphoreFullException from the
            // Semaphore itself.
            semaphore.Semaphore.Release();

        }

        protected void OnStart()
        {

        }

        protected void OnStop()
        {

        }
        #endregion
    }
}
