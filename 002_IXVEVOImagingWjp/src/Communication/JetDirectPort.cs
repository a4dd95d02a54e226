using System;

namespace IXVEVO.Imaging.Wjp.Communication
{
    //======================================================================================
    // JetDirectPort Enum
    //
    /// <summary>
    /// An enumeration of the possible JetDirect ports.
    /// </summary>
    //======================================================================================
    public enum JetDirectPort
    {
        /// <summary>
        /// NO_PORT is 0, so an unset value means no port; each PORT_n equals n.
        /// </summary>
        NO_PORT = 0,
        PORT_1 = 1,
        PORT_2 = 2,
        PORT_3 = 3,
        PORT_4 = 4,
        PORT_5 = 5,
        PORT_6 = 6,
        PORT_7 = 7,
        PORT_8 = 8
    }
}
