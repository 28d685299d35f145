/*
 * Reads characteristics, and trends of them, for one machine addressed by company, plant, shop and
 * machine numbers. Each read has two overloads: one selects by tag strings and the other by
 * CharacteristicID objects.
 */
using Zenledor.DiagSrvInterface;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Интерфейс, описывающий функции доступа к чтению характеристик сервера диагностики
    /// </summary>
    public interface IDiagnosticServerReadCharacteristics
    {
        Characteristic[] GetDiagnosticServerCharacteristics(uint companyID, uint plantID, uint shopID, uint machineNum, ICollection<string> tags);
        /// <summary>
        /// A CharacteristicID's GetIntegralName joins a type prefix and the two tags with '-'. For
        /// example, type Base with XTag Tx and YTag Ty gives B-Tx-Ty.
        /// </summary>
        Characteristic[] GetDiagnosticServerCharacteristics(uint companyID, uint plantID, uint shopID, uint machineNum, ICollection<CharacteristicID> charIDs);
        CharacteristicTrendDO[] GetDiagnosticServerTrendCharacteristics(uint companyID, uint plantID, uint shopID, uint machineNum, ICollection<string> tags);
        CharacteristicTrendDO[] GetDiagnosticServerTrendCharacteristics(uint companyID, uint plantID, uint shopID, uint machineNum, ICollection<CharacteristicID> charIDs);
    }
}
