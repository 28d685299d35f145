/*
 * On each Execute, reads a list of doubles from an XML file and copies the values into the block's
 * registers by position. The file name is derived from the shop ID whenever topology IDs are set.
 * A per-file lock object, kept in a static dictionary, stops two blocks of this class in the
 * process from reading the same file at once, while blocks reading different files do not wait on
 * each other.
 */
using System;
using Zenledor.DPE_Common;
using System.IO;
using System.Xml;
using Zenledor.DomainObjects;

namespace Zenledor.DPE_IO_Block
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Класс, который реализует чтение данных из xml-файла
    /// </summary>
    public class DPEInputFileBlock : DPEIOFileBlockBase,ICloneable
    {
        #region Конструкторы

        public DPEInputFileBlock()
            :base(typeof(DPEInputFileBlock))
        {}

        #endregion

        #region Явная реализация методов интерфейса IBlock

        protected override void OnExecute()
        {
            object fileLock;
            XmlSerializer xmlSer;
            List<double> values;
            // The dictionary is guarded by locking on itself, so two threads asking for the same
            // new file name get the same lock object.
            lock(s_ReadFileLocks)
            {
                if (!s_ReadFileLocks.TryGetValue(FileName, out fileLock))
                {
                    fileLock = new object();
                    s_ReadFileLocks.Add(FileName, fileLock);
                }
            }
            lock (fileLock)
            {
                xmlSer = new XmlSerializer(typeof(List<double>));
                // FileMode.Open throws if the file is missing, and the exception leaves OnExecute
                // before any register is touched.
                using (var stream = new FileStream(FileName, FileMode.Open))
                using (var reader = new XmlTextReader(stream))
                {
                    // A null resolver stops the reader from fetching external resources that the
                    // document refers to.
                    reader.XmlResolver = null;
                    values = (List<double>)xmlSer.Deserialize(reader);
                }
            }


            foreach (FileNode node in Registers)
            {
                // Looking up by NodeID depends on Init having stored the register under an ID
                // equal to the node's NodeID; otherwise the indexer throws KeyNotFoundException.
                DataRegister dataRegister = m_DataRegisters[node.NodeID];
                // Example: if the file holds 3 values, a node at Position 1 gets values[1] and a
                // node at Position 5 gets 0. Both are marked good with the current time.
                dataRegister.Data.Data = 0;
                if (node.Position < values.Count)
                {
                    dataRegister.Data.Data = values[node.Position];
                }
                dataRegister.Data.State = ValidityDataTypes.ValidityDataTypeGood;
                dataRegister.Data.Time = DateTime.Now;
            }

        }

        public override void SetSTopologyIDs(uint companyID, uint plantID, uint shopID, uint machineID)
        {
            base.SetSTopologyIDs(companyID, plantID, shopID, machineID);
            // Setting topology IDs also points the block at that shop's file, so each clone made
            // by the factory reads its own shop's file.
            FileName = DPEInputFileBlock.GetParamGasFileName(shopID);
        }
        
        public static string GetParamGasFileName(uint shopID)
        {
                return System.IO.Path.Combine(Quatemex.ASTD2.Sdko2PathesLib.ScadaInstallInfoProvider.Info.Pathes.DataClientData,Zenledor.VD_SCADA_CliSrvCommon.CommonRoutines.GetGasParamsFileName(shopID));
        }

        /// <summary>
        /// Holds one entry per distinct file name, and entries are never removed.
        /// </summary>
        private static readonly Dictionary<string, object> s_ReadFileLocks = new Dictionary<string, object>();

        #region ICloneable Members

        /// <summary>
        /// The clone shares the same Dpe and the same Registers list instance. Its FileName stays
        /// empty until SetSTopologyIDs is called, and its register map is new and empty, so it
        /// needs its own Init.
        /// </summary>
        public object Clone()
        {
            return new DPEInputFileBlock()
            {
                Dpe = this.Dpe,
                Registers = this.Registers,
            };
        }

        #endregion
        #endregion

    }
}
