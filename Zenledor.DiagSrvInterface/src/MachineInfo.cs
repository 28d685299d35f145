using System;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// .Класс содержащий информацию о названии агрегата и его идентификаторе.
    /// </summary>
    [Serializable]
    public class MachineInfo
    {
        /// <summary>
        /// Название агрегата.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор агрегата.
        /// </summary>
        public uint ID
        {
            // uint, like the machineNum parameters, unlike the int MachineNum used in
            // DiagnosticMessage.
            get;
            set;
        }
    }

    /// <summary>
    /// Derives from MachineInfo, so it can stand in the lists returned by GetMachinesInfo.
    /// </summary>
    [Serializable]
    public class MachineInfo2 : MachineInfo
    {
        public string ModelName { get; set; }
        public uint ModelID { get; set; }
    }
}
