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


        public ParamTrendBaseDO[] GetParameterTrends(uint shopID, uint machineNum, ICollection<string> tags, DateTime beginTime, DateTime endTime, RequestValdities reqValidities, TrendFormingTypes formingType) { throw Pending("GetParameterTrends"); }
        public ParamDependenceDO[] GetParameterDependencies(uint shopID, uint machineNum, ICollection<KeyValuePair<string, string>> tagPairs, DateTime beginTime, DateTime endTime, RequestValdities reqValidities, ParamDependenceFormingTypes formingType) { throw Pending("GetParameterDependencies"); }
        public ParamValueBaseDO[] GetParameterCurrentValues(uint shopID, uint machineNum, ICollection<string> tags) { throw Pending("GetParameterCurrentValues"); }
        public ParamDependenceCurrentValuesDO[] GetParameterDependenciesCurrentValues(uint shopID, uint machineNum, ICollection<KeyValuePair<string, string>> tagPairs) { throw Pending("GetParameterDependenciesCurrentValues"); }
        public ParamDiagViewConfigDO FillConfigMethodicsDataForMachine(ParamDiagViewConfigDO config) { throw Pending("FillConfigMethodicsDataForMachine"); }

    }
}
