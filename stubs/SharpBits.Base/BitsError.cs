// Stand-in for SharpBits.Base.BitsError: why a job failed.
namespace SharpBits.Base
{
    public class BitsError
    {
        public BitsError(string contextDescription, string description, int errorCode)
        {
            ContextDescription = contextDescription;
            Description = description;
            ErrorCode = errorCode;
        }

        public string ContextDescription { get; }

        public string Description { get; }

        public int ErrorCode { get; }
    }
}
