// Stand-in for the VD-SCADA server (see README, "Stand-ins"): the trend and express-diagnostics
// members. Issues 5 and 6 compute them from the data folder; until then each one
// fails with SCADAFacadeException.
using System;
using System.Collections.Generic;
using Zenledor.DiagSrvInterface;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public abstract partial class VDScadaFacade
    {
        private static SCADAFacadeException Pending(string member)
        {
            return new SCADAFacadeException(member + ": not in the server stand-in yet (issues 5 and 6)");
        }


        public ParamDiagViewConfigDO FillConfigMethodicsDataForMachine(ParamDiagViewConfigDO config) { throw Pending("FillConfigMethodicsDataForMachine"); }

    }
}
