/*
 * Dual COM interface for one trend file, carrying machine and slice identity, the file's time
 * range and step, and its parameter tags, families and trends. A file is opened by name and mode
 * through Open, and trends are then created or read by integer index through CreateTrend,
 * GetTrendDescriptor and GetTrendData. GetIndexByTag maps a 64-bit tag ID to such an index.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Astd3DataFileLib;

namespace Zenledor.Astd3DataFiles
{
    [Guid("E0B1DC71-7108-45f1-BAB9-4F31E85C7F1E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ITndFile3
    {
        ASTD3_SYSTEM_ID SystemID { get; set; }
        Guid SliceID { get; set; }
        UInt32 MachineID { get; set; }
        Guid MachineUniqueID { get; set; }
        string MachineName { get; set; }
        bool HasRunningState { get; set; }
        Zenledor.DomainObjects.MachineStateTypes MachineState { get; set; }
        DateTime BeginTime { get; }
        DateTime EndTime { get; }
        Int64 TimeStep { get; }
        Int32 TrendCount { get; }

        IList<IParamTag3> ParamTags { get; }
        IList<IFamily3> Families{ get; }

        /// <summary>
        /// Index-based getters that return through out parameters, alongside the ParamTags and
        /// Families lists.
        /// </summary>
        void GetParamTag(int index, out IParamTag3 paramTag);
        void GetFamily(int index, out IFamily3 family);

        void Open(string fileName, Astd3DataFileLib.E_ASTD3_FILE_OPEN_MODE openMode);
        void Close();
        /// <summary>
        /// Returns the new trend's parameter tag, descriptor and data through three out parameters,
        /// so one call yields all three objects; the value count and the band, trend and data types
        /// are fixed here.
        /// </summary>
        void CreateTrend(int valuesCount, Zenledor.DomainObjects.BandTypes bandType, TrendTypes trendType, Zenledor.DomainObjects.DataTypes TrendDataType,
            out IParamTag3 paramTag, out ITrendDescriptor3 trendDescriptor, out ITrendData3 trendData);
        ITrendDescriptor3 GetTrendDescriptor(int trendIndex);
        ITrendData3 GetTrendData(int trendIndex);
        int GetIndexByTag(Int64 tagID);

        IFamily3  CreateFamily();
    }
}
