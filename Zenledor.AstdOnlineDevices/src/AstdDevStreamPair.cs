/*
 * Holds two device streams as a COM-visible pair, one labelled for short data and one for long
 * data. It only stores what callers assign.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.AstdOnlineDevPort;

namespace Zenledor.AstdOnlineDevices
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("B076ACAF-40CA-4e7f-B38D-9D6F03F38AE9")]
    [ComVisible(true)]
    public class AstdDevStreamPair : IAstdDevStreamPair
    {
        #region Fields

        /// <summary>
        /// Null until a caller assigns it; this class never opens, closes or disposes either
        /// stream.
        /// </summary>
        private IAstdDevStream m_ShortDataConnection;
        private IAstdDevStream m_LongDataConnection;

        #endregion

        #region Properties

        public IAstdDevStream ShortDataConnection
        {
            get { return m_ShortDataConnection; }
            set { m_ShortDataConnection = value; }
        }

        public IAstdDevStream LongDataConnection
        {
            get { return m_LongDataConnection; }
            set { m_LongDataConnection = value; }
        }

        #endregion
    }
}
