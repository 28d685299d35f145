using System;

namespace CPE_CommonBlocks
{
    /// <summary>
    /// Error of a methodic block: bad input to the gas properties or a slice that does not fit the
    /// block's configuration.
    /// </summary>
    public class ExceptionMethodicSto : Exception
    {
        public ExceptionMethodicSto(string message) : base(message)
        {
        }
    }
}
