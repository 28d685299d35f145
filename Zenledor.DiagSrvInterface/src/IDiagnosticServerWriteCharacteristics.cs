/*
 * Writes characteristics for one machine, with every written item stamped by the single writeTime
 * argument.
 */
using Zenledor.DiagSrvInterface;
using System;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Интерфейс, описывающий функции доступа к записи характеристик сервера диагностики
    /// </summary>
    public interface IDiagnosticServerWriteCharacteristics
    {
        void WriteDiagnosticServerCharacteristics(uint companyID, uint plantID, uint shopID, uint machineNum,
            ICollection<Characteristic> chars, DateTime writeTime);
        /// <summary>
        /// In this overload each CharacteristicID names the target and the paired object supplies
        /// its data, instead of a Characteristic carrying Name and Data.
        /// </summary>
        void WriteDiagnosticServerCharacteristics(uint companyID, uint plantID, uint shopID, uint machineNum,
            ICollection<KeyValuePair<CharacteristicID, object>> chars, DateTime writeTime);
    }
}
