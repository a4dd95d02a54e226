// Stand-in for SharpBits.Base.BitsJobs: the jobs of a manager, by job id.
using System;
using System.Collections.Generic;

namespace SharpBits.Base
{
    public class BitsJobs : Dictionary<Guid, BitsJob>
    {
    }
}
