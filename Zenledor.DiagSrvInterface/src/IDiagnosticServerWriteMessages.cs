using Zenledor.DiagSrvInterface;
using System;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Интерфейс, описывающий функции доступа к записи сообщений сервера диагностики
    /// </summary>
    public interface IDiagnosticServerWriteMessages
    {
        /// <summary>
        /// Добавить сообщение диагностики
        /// </summary>
        /// <param name="message">Добавляемое сообщение диагностики</param>
        /// <returns>Идентификатор добавленного сообщения</returns>
        Guid AddDiagnosticServerMessage(DiagnosticMessage message);

        /// <summary>
        /// Завершить сообщение диагностики
        /// </summary>
        /// <param name="terminatedMessageID">Идентификатор завершаемого сообщения</param>
        /// <param name="terminationTime">Время прерывания</param>
        void TerminateDiagnosticServerMessage(Guid terminatedMessageID, DateTime terminationTime);
    }
}
