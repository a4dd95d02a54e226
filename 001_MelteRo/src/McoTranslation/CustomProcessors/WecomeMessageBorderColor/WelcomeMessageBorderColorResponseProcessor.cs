using MelteRo;
using McoCommonLib;
using McoTranslation.Message;
using System.Linq;

namespace McoTranslation.CustomProcessors.WecomeMessageBorderColor
{
    /// <summary>
    /// Responsible for Processing for Welcome Message Border Color.
    /// </summary>
    public class WelcomeMessageBorderColorResponseProcessor : McoResponseProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WelcomeMessageBorderColorResponseProcessor"/> class.
        /// </summary>
        /// <param name="mcoResponse">The MCO response.</param>
        /// <param name="operationType">Type of the operation.</param>
        public WelcomeMessageBorderColorResponseProcessor(McoDeviceResponse mcoResponse, RequestOperationType operationType) : base(mcoResponse, operationType)
        {
        }

        /// <summary>
        /// Beginnings the contract translate for Welcome Message Border Color.
        /// </summary>
        /// <param name="mcoName">The name of the Mco</param>
        public override bool Process(string mcoName)
        {
            // Only Set results are changed. A missing WelcomeMessageBorderColor item throws, since
            // there is no catch.
            if (operationType == RequestOperationType.Set)
            {
                var mcoResponseObject = mcoResponse.McoResponses.Keys.FirstOrDefault(a => a.Name.Equals("WelcomeMessageBorderColor"));
                var parameterDictionary = mcoResponseObject.ParametersDictionary;
                // Any parameter on the item, not only NotSupported, turns the result into Failed
                // with ValueNotSupported.
                if (parameterDictionary.Count != 0)
                {
                    var parameter = parameterDictionary.FirstOrDefault(i => i.Key.Equals("NotSupported")).Value;
                    mcoResponse.UpdateMcoResponse(mcoResponseObject, new McoResponseResult()
                    {
                        ResultCode = McoResultCode.Failed,
                        ResultReason = McoResultReason.ValueNotSupported
                    });
                }
            }
            return true;
        }
    }
}
