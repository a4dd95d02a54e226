/*
 * Declares a validation response that uses McoResponse's per-MCO results unchanged.
 */
namespace McoTranslation.Message
{
    public class McoValidationResponse : McoResponse
    {
        public McoValidationResponse() : base()
        {
        }
    }
}
