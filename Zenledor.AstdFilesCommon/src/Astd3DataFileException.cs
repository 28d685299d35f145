using System;

namespace Zenledor.AstdFilesCommon
{
    /// <summary>
    /// Error in the content or use of an ASTD v3 data file.
    /// </summary>
    public class Astd3DataFileException : Exception
    {
        public Astd3DataFileException(string message) : base(message)
        {
        }

        public Astd3DataFileException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
