/*
 * Transducer input kind exposed to COM; ICP_InputType is zero, so it is the default value.
 */
namespace Zenledor.DomainObjects
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("34DA6FD1-FFA1-40b7-BD3E-F78A45232CD8"), ComVisible(true)]
    public enum TransducerInputTypes
    {
        Undefined = -1,
        ICP_InputType = 0,
        VoltageInputType = 1
    }
}
