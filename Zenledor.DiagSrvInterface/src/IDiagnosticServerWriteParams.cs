using Zenledor.DiagSrvInterface;
using System;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Интерфейс, описывающий функции доступа к записи регистрируемых параметров сервера диагностики
    /// </summary>
    public interface IDiagnosticServerWriteParams
    {
        /// <summary>
        /// All values in one WriteData call share calcTime. BeginStationaryMode and
        /// EndStationaryMode mark the bounds of a stationary interval for the machine.
        /// </summary>
        void WriteData(uint shopID, uint machineID, IEnumerable<InParameterBase> data, DateTime calcTime);
        void BeginStationaryMode(uint shopID, uint machineID, DateTime beginTime);
        void EndStationaryMode(uint shopID, uint machineID, DateTime endTime);
    }
    /// <summary>
    /// В данной версии интерфейса данные metod-ы имеют два новых параметра: companyID и plantID.
    /// Также данные metod-ы находятся в отдельном интерфейсе из-за совместимости со старым ПО (вынужденная мера, т.к.
    /// произошло переименование сборок, вследствие чего сборки потеряли свойства интерфейса, поэтому
    /// обновление старого ПО необходимо выполнять полной заменой его сборок, в том числе DiagnosticServerInterface.dll)
    /// </summary>
    public interface IDiagnosticServerWriteParams2
    {
        /// <summary>
        /// Same operations scoped by company and plant. This interface does not extend
        /// IDiagnosticServerWriteParams.
        /// </summary>
        void WriteData(uint companyID, uint plantID, uint shopID, uint machineNum, IEnumerable<InParameterBase> data, DateTime calcTime);
        void BeginStationaryMode(uint companyID, uint plantID, uint shopID, uint machineNum, DateTime beginTime);
        void EndStationaryMode(uint companyID, uint plantID, uint shopID, uint machineNum, DateTime endTime);
    }
}
