using Zenledor.DiagSrvInterface;
using System;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Интерфейс, описывающий функции доступа к чтению сообщений сервера диагностики
    /// </summary>
    public interface IDiagnosticServerReadMessages
    {
        /// <summary>
        /// Получить все сообщения диагностики
        /// </summary>
        /// <returns>Словарь, в котором ключом является идентификатор сообщения, а значением - само сообщение</returns>
        Dictionary<Guid, DiagnosticMessage> GetAllDiagnosticServerMessages();

        /// <summary>
        /// Получить сообщения диагностики, отвечающих фильтру и исключая сообщения с идентификаторами excludedMessages
        /// </summary>
        /// <param name="filter">Фильтр</param>
        /// <param name="excludedMessages">Идентификаторы исключаемых сообщений</param>
        /// <returns>Идентификатор сообщения, сообщения диагностики</returns>
        Dictionary<Guid, DiagnosticMessage> GetDiagnosticServerMessages(DiagnosticMessageFilter filter, ICollection<Guid> excludedMessages);

        /// <summary>
        /// Подтвердить сообщения диагностики
        /// </summary>
        /// <param name="confirmationClient">Идентификатор клиента сервера диагностики, подтвердившего сообщения диагностики</param>
        /// <param name="confirmationLogin">Логин пользователя, подтвердившего сообщения диагностики</param>
        /// <param name="confirmedMessageIDs">Идентификаторы подтверждаемых сообщений диагностики</param>
        /// <param name="confirmationTime">Время подтверждения диагностических сообщений</param>
        void ConfirmDiagnosticServerMessages(string confirmationClient, string confirmationLogin, ICollection<Guid> confirmedMessageIDs, DateTime confirmationTime);

        /// <summary>
        /// Есть ли соответствующее фильтру сообщение диагностики со статусом "не подтверждено"
        /// </summary>
        /// <param name="filter">Фильтр</param>
        /// <returns>True - если есть хотя бы одно такое сообщение, иначе false</returns>
        bool IsAnyDiagnosticServerMessageNonConfirmed(DiagnosticMessageFilter filter);
    }
}
