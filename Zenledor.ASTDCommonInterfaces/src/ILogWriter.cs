/*
 * Declares a logger with four message kinds: success, error, warning and information. Each kind
 * has a plain form and a FromProg form.
 */
namespace Zenledor.ASTDCommonInterfaces {
    public interface ILogWriter{
        void WriteSuccessMessage(string message);
        void WriteErrorMessage(string message);
        void WriteWarningMessage(string message);
        void WriteInformationMessage(string message);

        void WriteSuccessMessageFromProg(string message);
        void WriteErrorMessageFromProg(string message);
        void WriteWarningMessageFromProg(string message);
        void WriteInformationMessageFromProg(string message);
    }
}
