/*
 * Reports an error message together with its exception.
 */
using System;

namespace Zenledor.VD_SCADA_VCSLib {
  public interface IVCSLogWriter {
    void WriteError(string message, Exception error);
  }
}
