/*
 * Implements every ILogWriter method as an empty body. It can be passed wherever a log writer is
 * required, and every message is discarded, whatever its kind or source.
 */
namespace Zenledor.ASTDCommonInterfaces {
    public class DummyLogWriter : ILogWriter {
        #region ILogWriter Members
        public DummyLogWriter() {
        }

        public void WriteSuccessMessage(string message) {
        }

        public void WriteErrorMessage(string message) {
        }

        public void WriteWarningMessage(string message) {
        }

        public void WriteInformationMessage(string message) {
        }

        public void WriteSuccessMessageFromProg(string message) {
        }

        public void WriteErrorMessageFromProg(string message) {
        }

        public void WriteWarningMessageFromProg(string message) {
        }

        public void WriteInformationMessageFromProg(string message) {
        }
        #endregion        
    }    
}
