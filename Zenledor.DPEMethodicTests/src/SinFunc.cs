/*
 * Sine function y = A·sin(x + offsetX) + B configured from optional XML attributes. Calculate
 * evaluates only x within [MinX, MaxX] and otherwise returns false with res = 0.
 */
using System;
using System.Xml;

namespace Zenledor.DPEMethodicTests
{
	//------------------------------------------------------------------------------
	//  Функция
	//------------------------------------------------------------------------------
	public class SinFunc : FuncBase
	{
		double m_KoefA;
		double m_KoefB;
		double m_OffsetX;
		double m_MinX;
		double m_MaxX;

		//------------------------------------------------------------------------------
		//  Конструктор
		//------------------------------------------------------------------------------
		public SinFunc()
		{
			m_KoefA = 1;
			m_KoefB = 0;
			m_OffsetX = 0;
			m_MinX = double.MinValue;
			// With the defaults the function is y = sin(x), accepted over the whole double range.
			m_MaxX = double.MaxValue;
		}

		/// <summary>
		/// Конфигурирование полинома
		/// </summary>
		public override bool Config(XmlNode xmlConfig)
		{
			m_KoefA = ParseDouble(xmlConfig.Attributes["koef_A"], m_KoefA);
			m_KoefB = ParseDouble(xmlConfig.Attributes["koef_B"], m_KoefB);
			m_OffsetX = ParseDouble(xmlConfig.Attributes["offset_X"], m_OffsetX);
			m_MinX = ParseDouble(xmlConfig.Attributes["MinX"], m_MinX);
			m_MaxX = ParseDouble(xmlConfig.Attributes["MaxX"], m_MaxX);

			return true;
		}

		/// <summary>
		/// вычисление значения полинома
		/// </summary>
		public override bool Calculate(double x, out double res)
		{
			res = 0;
			if (x < m_MinX || x > m_MaxX)
			{
				return false;
			}

			// Math.Sin takes radians. Example: A = 2, B = 1, offsetX = 0, x = π/2 gives 2·1 + 1 =
			// 3.
			res = m_KoefA * (Math.Sin(x + m_OffsetX)) + m_KoefB;
			return true;
		}
	}
}
