/*
 * Message-only exception that Program's logger records as a warning rather than an error.
 */
using System;

namespace Zenledor.ASTDReportsGen
{
    class ASTDReportsGenException: Exception
    {
        #region Constructors
        
        public ASTDReportsGenException(string message)
            : base(message) { }

        #endregion
    }
}
