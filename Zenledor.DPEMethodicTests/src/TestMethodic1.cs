/*
 * Test methodic that reads named functions ("sin", "parabola", "ln") and named constants from XML.
 * FillConfigData uses them to fill the polynomial points and scalars that the caller asks for.
 * Config can also simulate failures: it can return false, throw, or make Execute throw or loop
 * forever. Otherwise Execute copies inputs to outputs, optionally adding a random offset in [Min,
 * Max). Config must run before FillConfigData and Execute, because it fills the dictionaries and
 * flags they read.
 */
using System;
using System.Collections.Generic;
using CPE_Lib;
using Zenledor.VD_SCADA_Facade_3_1;
using System.Xml;
using Zenledor.VD_SCADA_CliSrvCommon;
namespace Zenledor.DPEMethodicTests
{
	//------------------------------------------------------------------------------
	//  Методика
	//------------------------------------------------------------------------------
	public class TestMethodic1 : CPE_Methodic
	{
		/// <summary>
		/// These strings are matched exactly against a Polynom's Type attribute.
		/// </summary>
		private const string SINFUNC = "sin";
		private const string PARABOLAFUNC = "parabola";
		private const string LOGFUNC = "ln";		
		
		/// <summary>
		/// Constants keyed by their Name attribute; FillConfigData copies them into ScalarX and
		/// ScalarY under matching keys.
		/// </summary>
		System.Collections.Generic.SortedDictionary<string, double> m_Contants;
		/// <summary>
		/// Configured functions keyed by their Name attribute; FillConfigData looks them up by
		/// polynomial name.
		/// </summary>
		System.Collections.Generic.SortedDictionary<string, FuncBase> m_Polynoms;
		bool m_EmulExceptionInExecute;
		bool m_EmulHangsInExecute;
		/// <summary>
		/// Shared by both emulation branches of Execute, so at most one of their messages is logged
		/// over the object's lifetime.
		/// </summary>
		bool m_FlagPrintMessage;
		bool m_UseRand;
		double m_MinRand;
		double m_MaxRand;

		//------------------------------------------------------------------------------
		//  Конструктор
		//------------------------------------------------------------------------------
		public TestMethodic1()
		{
			m_Contants = new SortedDictionary<string, double>();
			m_Polynoms = new SortedDictionary<string, FuncBase>();
			m_FlagPrintMessage = false;
		}

		/// <summary>
		/// Загрузка конфигурации
		/// </summary>
		public override bool Config(string data, CPE_DataBlobAccess data_access)
		{
			LogWriter.WriteInformationMessageFromProg(
				string.Format("Используется методика \"{0}\" по умолчанию! Необходимо отключить!",
				this.GetType().Name));

			// -.------------------------------------------------------------------------------
			//  Разберем конфигурацию из XMLа
			//------------------------------------------------------------------------------
			XmlDocument doc = new XmlDocument();

			doc.LoadXml(data);
			XmlNode node = doc.SelectSingleNode("MethodicConfig");

			XmlNode nodeConfig = node.SelectSingleNode("Config");
			if (nodeConfig != null)
			{
				// In both emulation checks, a value that bool.TryParse cannot read is treated as
				// false.
				XmlAttribute attrEmulBadConfig = nodeConfig.Attributes["emulBadConfig"];
				bool emulBadConfig = false;
				if (attrEmulBadConfig != null)
				{
					if (bool.TryParse(attrEmulBadConfig.Value, out emulBadConfig))
					{
						if (emulBadConfig)
						{
							LogWriter.WriteWarningMessageFromProg("В конфигурации стоит просьба сэмулировать плохую конфигурацию");
							return false;
						}
					}
				}
				XmlAttribute attrEmulExceptions = nodeConfig.Attributes["emulExceptions"];
				bool emulExceptions = false;
				if (attrEmulExceptions != null)
				{
					if (bool.TryParse(attrEmulExceptions.Value, out emulExceptions))
					{
						if (emulExceptions)
						{
							LogWriter.WriteWarningMessageFromProg("В конфигурации стоит просьба сэмулировать необработанное исключение");
							// This exception leaves Config, so no polynomials or constants are
							// loaded.
							throw new Exception("Исключение по просьбе из конфигурации");
						}
					}
				}
			}

			XmlNodeList xmlPolynoms = node.SelectNodes("Polynoms/Polynom");

			foreach (XmlNode xmlPolynom in xmlPolynoms)
			{
				// A Polynom element without a Name or Type attribute makes .Value throw a
				// NullReferenceException, which leaves Config.
				string	paramName	= xmlPolynom.Attributes["Name"].Value;
				string	paramType	= xmlPolynom.Attributes["Type"].Value;
				FuncBase polynom = null;

				switch (paramType)
				{
					case SINFUNC:
						polynom = new SinFunc();
						// ConfigFunc sets polynom to null if configuration throws, so the function
						// is skipped below.
						ConfigFunc(ref polynom, xmlPolynom);
						break;
					case PARABOLAFUNC:
						polynom = new ParabolaFunc();
						ConfigFunc(ref polynom, xmlPolynom);
						break;
					case LOGFUNC:
						polynom = new LogFunc();
						ConfigFunc(ref polynom, xmlPolynom);
						break;
					// An unknown type leaves polynom null; the element is only logged and skipped.
					default:
						LogWriter.WriteWarningMessageFromProg(
							string.Format("В конфигурации тестовой методики задан неизвестный тип полинома"));
						break;
				}

				if (polynom != null)
				{
					// A repeated Name makes Add throw ArgumentException, which is not caught here.
					m_Polynoms.Add(paramName, polynom);
				}				
			}

			XmlNodeList xmlConstants = node.SelectNodes("Constants/Const");
			foreach (XmlNode xmlConstNode in xmlConstants)
			{
				// Handled per constant: a missing attribute, an unparsable value or a repeated
				// name logs a warning and skips only that constant.
				try
				{
					string	paramName	= xmlConstNode.Attributes["Name"].Value;
					double	paramValue	= Converters.ConvertStringToDouble(xmlConstNode.Attributes["Value"].Value);

					m_Contants.Add(paramName, paramValue);
				}
				catch(Exception e)
				{
					LogWriter.WriteWarningMessageFromProg(
						string.Format("При разборе констант возникло исключение! Какая-то константа не будет доступна. ex = {0}", e.Message));
				}
			}

			XmlNode nodeExecute = node.SelectSingleNode("Execute");

			if (nodeExecute != null)
			{
				XmlAttribute attrEmulExceptions = nodeExecute.Attributes["emulExceptions"];
				// These flags and m_UseRand are reset only when an Execute element is present;
				// without one they keep their previous values.
				m_EmulExceptionInExecute = false;
				if (attrEmulExceptions != null)
				{
					if (bool.TryParse(attrEmulExceptions.Value, out m_EmulExceptionInExecute))
					{
						if (m_EmulExceptionInExecute)
						{
							LogWriter.WriteWarningMessageFromProg("В конфигурации стоит просьба сгенерировать исключение в методе Execute");
						}
					}
				}

				XmlAttribute attrEmulHang = nodeExecute.Attributes["emulHangs"];
				m_EmulHangsInExecute = false;
				if (attrEmulHang != null)
				{
					if (bool.TryParse(attrEmulHang.Value, out m_EmulHangsInExecute))
					{
						if (m_EmulHangsInExecute)
						{
							LogWriter.WriteWarningMessageFromProg("В конфигурации стоит просьба зависнуть в методе Execute");
						}
					}
				}

				m_UseRand = false;

				XmlNode nodeOutRand = nodeExecute.SelectSingleNode("Out/Rand");
				if (nodeOutRand != null)
				{
					// When a Rand element is present, both Min and Max are required; a missing one
					// fails the whole Config.
					m_UseRand = true;

					XmlAttribute attrMin = nodeOutRand.Attributes["Min"];
					if (attrMin == null)
					{
						LogWriter.WriteErrorMessageFromProg("Отсутствует атрибут Min в узле Rand");
						return false;
					}

					m_MinRand = Converters.ConvertStringToDouble(attrMin.Value);

					XmlAttribute attrMax = nodeOutRand.Attributes["Max"];
					if (attrMax == null)
					{
						LogWriter.WriteErrorMessageFromProg("Отсутствует атрибут Max в узле Rand");
						return false;
					}

					m_MaxRand = Converters.ConvertStringToDouble(attrMax.Value);
				}
			}

			// -.------------------------------------------------------------------------------
			//  Print success message
			//------------------------------------------------------------------------------
			LogWriter.WriteSuccessMessageFromProg("Тестовая методика успешно сконфигурированна!");
			return true;
		}

		//------------------------------------------------------------------------------
		//  Исполнение методики
		//------------------------------------------------------------------------------
		public override void Execute()
		{
			// Throws on every call; only the message is limited to one by m_FlagPrintMessage.
			if (m_EmulExceptionInExecute)
			{
				if (!m_FlagPrintMessage)
				{
					m_FlagPrintMessage = true;
					LogWriter.WriteInformationMessageFromProg("В конфигурации была просьба создать необработанное исключение. Создаем!");
				}

				throw new Exception("Необработанное исключение в Execute тестовой методики");
			}

			if (m_EmulHangsInExecute)
			{
				if (!m_FlagPrintMessage)
				{
					m_FlagPrintMessage = true;
					LogWriter.WriteInformationMessageFromProg("В конфигурации была просьба зависнуть. Зависаем!");
				}

				// Never returns, so the thread that calls Execute stays blocked.
				while (true)
				{
				}
			}

			Random rnd = new Random();

			// Copies only as many elements as both the output and input arrays have.
			for (int i = 0; i < SliceData.OutputData.Length && i < SliceData.InputData.Length; i++)
			{
				SliceData.OutputData[i] = SliceData.InputData[i];
				SliceData.OutputStatus[i] = SliceData.InputStatus[i];

				if (m_UseRand)
				{
					// NextDouble is in [0, 1), so the offset is in [Min, Max). Example: Min = -1,
					// Max = 1, NextDouble = 0.25 adds -0.5.
					SliceData.OutputData[i] = SliceData.OutputData[i] + (m_MinRand + rnd.NextDouble() * (m_MaxRand - m_MinRand));
				}
			}
		}

		//------------------------------------------------------------------------------
		//  Самый главный метод для методики, посчитать значения констант и полиномов
		//  методу реализуется в каждой методике, для обеспечения полиморфизма методик
		//------------------------------------------------------------------------------
		public override void FillConfigData(MethodicConfigDataDO methodicConfigData)
		{
			// -.------------------------------------------------------------------------------
			//  Посчитаем все полиномы которые можем, простыми средствами....
			//------------------------------------------------------------------------------
			foreach (KeyValuePair<string, ICollection<PolinomPointDO>> keyValuePair in methodicConfigData.Polinoms)
			{
				// Only polynomials that the caller asks for and that are configured here are
				// computed. A point whose x is rejected, or whose calculation throws, keeps its
				// existing Y.
				string paramName = keyValuePair.Key;
				FuncBase polinom;
				double	 value;

				if (m_Polynoms.ContainsKey(paramName))
				{
					polinom = m_Polynoms[paramName];
					foreach (PolinomPointDO polinomPointDO in keyValuePair.Value)
					{
						value = 0;
						try
						{
							if (polinom.Calculate(polinomPointDO.X, out value))
							{
								polinomPointDO.Y = value;
							}
						}
						catch (Exception e)
						{
							LogWriter.WriteWarningMessageFromProg(
								string.Format("При расчете значения полинома {0} произошла ошибка ex = {1}", paramName, e.Message));
						}
					}
				}
			}
			// -.------------------------------------------------------------------------------
			//  Посчитаем все константы которые можем, простыми средствами....
			//------------------------------------------------------------------------------
			{
				// The keys are copied into a list first, so ScalarX is not changed while its key
				// collection is being enumerated. Keys with no configured constant keep their
				// existing values.
				List<string> keys = new List<string>(methodicConfigData.ScalarX.Keys);
				foreach (string key in keys)
				{
					if (m_Contants.ContainsKey(key))
					{
						methodicConfigData.ScalarX[key] = m_Contants[key];
					}
				}
			}

			{
				// Fills ScalarY the same way, from the same constant table.
				List<string> keys = new List<string>(methodicConfigData.ScalarY.Keys);
				foreach (string key in keys)
				{
					if (m_Contants.ContainsKey(key))
					{
						methodicConfigData.ScalarY[key] = m_Contants[key];
					}
				}
			}
		}

		// ---------------------------------------------------------------------
		/// <summary>
		/// сконфигурировать функцию или полином
		/// </summary>
		private void ConfigFunc(ref FuncBase func, XmlNode xmlPolynom)
		{
			// func is passed by ref so the caller's variable is set to null when Config throws.
			// Config's own return value is not checked.
			try
			{
				func.Config(xmlPolynom);
			}
			catch (Exception e)
			{
				LogWriter.WriteWarningMessageFromProg(
					string.Format("При конфигурировании {0} произошло исключение ex = {1}. Полином не будет добавлен",
						func.GetType(), e.Message));
				func = null;
			}
		}
	}
}
