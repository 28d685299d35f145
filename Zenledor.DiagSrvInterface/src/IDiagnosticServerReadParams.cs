using Zenledor.DiagSrvInterface;
using System;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Интерфейс, описывающий функции доступа к чтению регистрируемых параметров сервера диагностики
    /// </summary>
    public interface IDiagnosticServerReadParams
    {
        /// <summary>
        /// Version 1 addresses a machine by shop and machine only. reqValidities picks good points,
        /// bad points or both. formingType picks raw data or raw data limited by the validity
        /// period.
        /// </summary>
        ParamTrendBaseDO[] GetParameterTrends(uint shopID, uint machineNum, ICollection<string> tags,
            DateTime beginTime, DateTime endTime, RequestValdities reqValidities, TrendFormingTypes formingType);

        /// <summary>
        /// Each tagPairs entry names the two tags of one dependence.
        /// </summary>
        ParamDependenceDO[] GetParameterDependencies(uint shopID, uint machineNum, ICollection<KeyValuePair<string, string>> tagPairs,
            DateTime beginTime, DateTime endTime, RequestValdities reqValidities, ParamDependenceFormingTypes formingType);

        ParamValueBaseDO[] GetParameterCurrentValues(uint shopID, uint machineNum, ICollection<string> tags);

        ParamDependenceCurrentValuesDO[] GetParameterDependenciesCurrentValues(uint shopID, uint machineNum, ICollection<KeyValuePair<string, string>> tagPairs);
    }
    /// <summary>
    /// В данной версии интерфейса данные metod-ы имеют два новых параметра: companyID и plantID.
    /// Также данные metod-ы находятся в отдельном интерфейсе из-за совместимости со старым ПО
    /// (вынужденная мера, т.к. произошло переименование сборок, вследствие чего сборки потеряли
    /// свойства интерфейса, поэтому обновление старого ПО необходимо выполнять полной заменой его сборок,
    /// в том числе DiagnosticServerInterface.dll)
    /// </summary>
    public interface IDiagnosticServerReadParams2
    {
        /// <summary>
        /// Not derived from IDiagnosticServerReadParams, so a server offering both versions
        /// implements both interfaces separately.
        /// </summary>
        ParamTrendBaseDO[] GetParameterTrends(uint companyID, uint plantID, uint shopID, uint machineNum, ICollection<string> tags,
            DateTime beginTime, DateTime endTime, RequestValdities reqValidities, TrendFormingTypes formingType);

        ParamDependenceDO[] GetParameterDependencies(uint companyID, uint plantID, uint shopID, uint machineNum, ICollection<KeyValuePair<string, string>> tagPairs,
            DateTime beginTime, DateTime endTime, RequestValdities reqValidities, ParamDependenceFormingTypes formingType);

        /// <summary>
        /// Unlike version 1, current values come wrapped in ParamValuesDO, which also carries the
        /// server local time.
        /// </summary>
        ParamValuesDO GetParameterCurrentValues(uint companyID, uint plantID, uint shopID, uint machineNum, ICollection<string> tags);

        ParamDependenceCurrentValuesDO[] GetParameterDependenciesCurrentValues(uint companyID, uint plantID, uint shopID, uint machineNum, ICollection<KeyValuePair<string, string>> tagPairs);
    }

    /// <summary>
    /// В данной версии интерфейса реализован на уровне сервера учет валидности по периоду срока жизни параметра (метод GetParameterCurrentValues и GetParameterDependenciesCurrentValues)
    /// </summary>
    public interface IDiagnosticServerReadParams3 : IDiagnosticServerReadParams2
    {
        /// <summary>
        /// With useValidityPeriods set, the server applies each parameter's validity period to the
        /// current values.
        /// </summary>
        ParamValuesDO GetParameterCurrentValues(uint companyID, uint plantID, uint shopID, uint machineNum, ICollection<string> tags, bool useValidityPeriods);

        ParamDependenceCurrentValuesDO[] GetParameterDependenciesCurrentValues(uint companyID, uint plantID, uint shopID, uint machineNum, ICollection<KeyValuePair<string, string>> tagPairs, bool useValidityPeriods);
    }

    /// <summary>
    /// В данной версии интерфейса добавлен метод GetAllParameterCurrentDataSlices для получения карты тенденций срезов
    /// </summary>
    public interface IDiagnosticServerReadParams4 : IDiagnosticServerReadParams3
    {
        /// <summary>
        /// Returns every current data slice for the machine; there is no tag filter.
        /// </summary>
        ICollection<DataSlice> GetAllParameterCurrentDataSlices(uint companyID, uint plantID, uint shopID, uint machineNum);
    }
}
