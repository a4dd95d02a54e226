using IXVEVO.Imaging.Wjp.Sdk.Core.Framework;

namespace IXVEVO.Imaging.Wjp.Communication.Protocol
{
    /// <summary>
    /// Abstract class providing common base functionality for all protocol
    /// specific components.  
    /// </summary>
    public abstract class AbstractProtocolComponent
    {
        ///<summary>
        /// ComponentID will be the same as the class name of the derived
        /// classes
        ///</summary>
        virtual protected string ComponentID
        {
            get
            {
                // Placeholder ID that derived classes override.
                return "Abstract Protocol Component";
            }
        }
 

        /// <summary>
        /// This class should never be constructed, in general all it does
        /// it tie in some common code to the derived class to to simplify 
        /// communication.
        /// </summary>
        protected AbstractProtocolComponent()
        {
        }

        /// <summary>
        /// Shared by all derived classes unless they hide it with their own tracer, as
        /// NetApiComponent does.
        /// </summary>
        protected static ITracer tracer = InstrumentationFactory.CreateTracer(typeof(AbstractProtocolComponent));

     }  
}
