// Stand-in for the VD-SCADA server (see README, "Stand-ins"): the diagnostic server's writes of
// calculated parameters (IDiagnosticServerWriteParams2), appended to the data folder:
//   DiagSrv/shop<id>_machine<num>.csv   header "time,tag,value,validity,status", then one row per
//                                       value that WriteData gets (time: the calculation time), and
//                                       a row "time,StationaryMode,1|0,," per stationary-mode bound
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Zenledor.DiagSrvInterface;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public abstract partial class VDScadaFacade : IDiagnosticServerWriteParams2
    {
        private const string DIAG_SRV_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";

        public void WriteData(uint companyID, uint plantID, uint shopID, uint machineNum, IEnumerable<InParameterBase> data, DateTime calcTime)
        {
            AppendDiagSrvRows(companyID, plantID, shopID, machineNum, data.Select(p => string.Join(",",
                calcTime.ToString(DIAG_SRV_TIME_FORMAT, CultureInfo.InvariantCulture), p.Tag,
                Convert.ToString(p.GetType().GetProperty("Value").GetValue(p, null), CultureInfo.InvariantCulture),
                p.Validity, p is RegimeInParameter ? ((RegimeInParameter)p).EventStatus.ToString() : "")));
        }

        public void BeginStationaryMode(uint companyID, uint plantID, uint shopID, uint machineNum, DateTime beginTime)
        {
            AppendDiagSrvRows(companyID, plantID, shopID, machineNum, new[] {
                beginTime.ToString(DIAG_SRV_TIME_FORMAT, CultureInfo.InvariantCulture) + ",StationaryMode,1,," });
        }

        public void EndStationaryMode(uint companyID, uint plantID, uint shopID, uint machineNum, DateTime endTime)
        {
            AppendDiagSrvRows(companyID, plantID, shopID, machineNum, new[] {
                endTime.ToString(DIAG_SRV_TIME_FORMAT, CultureInfo.InvariantCulture) + ",StationaryMode,0,," });
        }

        private void AppendDiagSrvRows(uint companyID, uint plantID, uint shopID, uint machineNum, IEnumerable<string> rows)
        {
            if (!GetMachinesInfo(companyID, plantID, shopID).Any(m => m.ID == machineNum))
                throw Error("Агрегат {0} цеха {1} не найден", machineNum, shopID);
            string file = ServerPath(Path.Combine("DiagSrv", string.Format("shop{0}_machine{1}.csv", shopID, machineNum)));
            Io(() => {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                if (!File.Exists(file))
                    File.WriteAllText(file, "time,tag,value,validity,status" + Environment.NewLine);
                File.AppendAllLines(file, rows.ToList());
            });
        }
    }
}
