using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
    /// <summary>
    /// Интерфейс для инициализации работы тестов и их выполнения
    /// </summary>
    internal interface ITestExecutor
    {
		/// <summary>
		/// Инициализация тестов
		/// </summary>
		/// <param name="controller">Контроллер для взаимодействия с сервером</param>
		/// <param name="parameters">Параметры теста</param>
        void SetParameters(SCADAController controller, TestParameters parameters);

		/// <summary>
		/// Выполнение иницализированных тестов
		/// </summary>
		void ExecuteTest();        
    }
}
