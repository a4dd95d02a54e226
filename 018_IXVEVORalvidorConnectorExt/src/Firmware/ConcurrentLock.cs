using System;
using System.Threading;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Utility;

namespace IXVEVO.Ralvidor.Connector.Ext.Firmware
{
	/// <summary>
	/// Releases the shared semaphore only if this instance's own AcquireAsync succeeded. A failed
	/// or cancelled acquire therefore never releases a slot that someone else holds.
	/// </summary>
	public class ConcurrentLock : IConcurrentFirmwareLock
	{
		private readonly SemaphoreSlim semaphore;

		private bool lockAcquired;

		public ConcurrentLock(SemaphoreSlim semaphore)
		{
			Guard.ArgumentNotNull(semaphore, "semaphore");
			this.semaphore = semaphore;

			lockAcquired = false;
		}

		public async Task AcquireAsync(CancellationToken cancelToken)
		{
			try
			{
				await semaphore.WaitAsync(cancelToken);
				lockAcquired = true;
			}
			catch (TaskCanceledException)
			{
                lockAcquired = false;
				throw;
			}
			catch (Exception ex)
			{
				Tracer.DebugMsg("Exception while attempting to acquire concurrent lock.", ex);
                lockAcquired = false;
			}
		}

		public void Release()
		{
            if (lockAcquired)
            {
                try
                {
                    semaphore.Release();
                }
                catch (Exception ex)
                {
                    Tracer.DebugMsg("Exception while attempting to release concurrent lock.", ex);
                }
                finally
                {
                    // Cleared even when Release throws, so a second Release call cannot release
                    // the semaphore twice.
                    lockAcquired = false;
                }  
            }
		}

		private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(ConcurrentLock));
	}
}
