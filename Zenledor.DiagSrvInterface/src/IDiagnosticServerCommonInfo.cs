using Zenledor.DiagSrvInterface;
using System;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Интерфейс, описывающий функции общего доступа к информации сервера диагностики
    /// </summary>
    public interface IDiagnosticServerCommonInfo
    {
        /// <summary>
        /// Получить информацию с указанного справочника
        /// </summary>
        /// <param name="handbookID">Идентификатор справочника</param>
        /// <returns>Информация о справочниках</returns>
        Dictionary<int, HandbookItem> GetHandbook(string handbookID);

        /// <summary>
        /// Получить локальное время сервера
        /// </summary>
        /// <returns>Локальное время сервера</returns>
        DateTime GetServerLocalTime();
    }

    /// <summary>
    /// Интерфейс, описывающий функции общего доступа к информации сервера диагностики.
    /// Обновление версии IDiagnosticServerCommonInfo, описание 2-й версии вынесено в
    /// отдельный интерфейс из-за совместимости со старым ПО (вынужденная мера, т.к.
    /// произошло переименование сборок, вследствие чего сборки потеряли свойства интерфейса,
    /// поэтому обновление старого ПО необходимо выполнять полной заменой его сборок,
    /// в том числе DiagnosticServerInterface.dll). Других решений предложить не могу,
    /// т.к. .Net для каждого метода интерфейса формирует ObjRef с уникальными данными
    /// (0 версия TypeTag-а, 0 версия VTable)
    /// </summary>
    public interface IDiagnosticServerCommonInfo2 : IDiagnosticServerCommonInfo
    {
        /// <summary>
        /// Looks up properties for the given tags within one company, plant, shop and machine. The
        /// result carries both ParamProperties and RequestException, so callers check the exception
        /// field as well as catching exceptions from the call.
        /// </summary>
        ParamPropertiesRequestResult GetParameterProperties(uint companyID, uint plantID, uint shopID, uint machineNum, ICollection<string> tags);
    }
}
