/*
 * Methodic that logs a reminder on Config and, on each Execute, copies inputs to outputs
 * unchanged. It fills no configuration data.
 */
using CPE_Lib;
using Zenledor.VD_SCADA_Facade_3_1;

namespace Zenledor.DPEMethodicTests
{
	/// <summary>
	/// Тестовая методика
	/// </summary>
	public class TestMethodic2 : CPE_Methodic
	{
		/// <summary>
		/// Загрузка конфигурации
		/// </summary>
		public override bool Config( string data, CPE_DataBlobAccess data_access )
		{
			LogWriter.WriteInformationMessageFromProg( string.Format( "Используется методика \"{0}\" по умолчанию! Необходимо отключить!", this.GetType().Name ) );
			return true;
		}

		/// <summary>
		/// Исполнение методики
		/// </summary>
		public override void Execute()
		{
			// Copies only as many elements as both the output and input arrays have; status is
			// copied with each value.
			for( int i = 0; i < SliceData.OutputData.Length && i < SliceData.InputData.Length; i++ )
			{
				SliceData.OutputData[ i ] = SliceData.InputData[ i ];
				SliceData.OutputStatus[ i ] = SliceData.InputStatus[ i ];
			}
		}

		public override void FillConfigData(MethodicConfigDataDO methodicConfigData)
		{
		}
	}
}
