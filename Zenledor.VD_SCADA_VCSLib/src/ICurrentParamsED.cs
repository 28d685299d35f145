/*
 * Declares one source that returns the current IExpressDiagnostics value on request.
 */
using Zenledor.DomainObjects;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_VCSLib {
  public interface ICurrentParamsED {
    IExpressDiagnostics GetCurrentParamsED();
  }
}
