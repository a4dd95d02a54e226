// Stand-in for SharpBits.Base.BitsManager. The jobs live as long as this process (BITS keeps them
// in a system service); every manager of the process sees the same jobs.
using System;
using System.Collections.Generic;

namespace SharpBits.Base
{
    public class BitsManager : IDisposable
    {
        private static readonly List<BitsJob> AllJobs = new List<BitsJob>();

        public BitsManager()
        {
            Jobs = new BitsJobs();
        }

        public BitsJobs Jobs { get; private set; }

        public BitsJob CreateJob(string displayName, JobType jobType)
        {
            if (jobType != JobType.Download)
            {
                throw new NotSupportedException("Only download jobs are supported.");
            }

            var job = new BitsJob(displayName, Remove);
            lock (AllJobs)
            {
                AllJobs.Add(job);
            }

            Jobs[job.JobId] = job;
            return job;
        }

        public BitsJobs EnumJobs(JobOwner jobOwner)
        {
            var jobs = new BitsJobs();
            lock (AllJobs)
            {
                foreach (BitsJob job in AllJobs)
                {
                    jobs[job.JobId] = job;
                }
            }

            Jobs = jobs;
            return jobs;
        }

        public void Dispose()
        {
        }

        private static void Remove(BitsJob job)
        {
            lock (AllJobs)
            {
                AllJobs.Remove(job);
            }
        }
    }
}
