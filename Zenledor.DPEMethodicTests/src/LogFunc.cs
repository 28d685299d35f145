/*
 * Logarithmic function y = K·ln(x + offsetX) + offsetY, whose five parameters can each be
 * overridden by an optional XML attribute.
 */
using System;
using System.Xml;

namespace Zenledor.DPEMethodicTests
{
	//------------------------------------------------------------------------------
	//  Функция
	//------------------------------------------------------------------------------
	public class LogFunc : FuncBase
	{
		double m_KoefK;
		double m_OffsetX;
		double m_OffsetY;
		double m_MinX;
		double m_MaxX;

		public LogFunc()
		{
			m_KoefK = 1;
			m_OffsetX = 0;
			m_OffsetY = 0;
			m_MinX = 0;
			m_MaxX = double.MaxValue;
		}

		/// <summary>
		/// Конфигурирование полинома
		/// </summary>
		public override bool Config(XmlNode xmlConfig)
		{
			m_KoefK = ParseDouble(xmlConfig.Attributes["koef_K"], m_KoefK);
			m_OffsetX = ParseDouble(xmlConfig.Attributes["offset_X"], m_OffsetX);
			m_OffsetY = ParseDouble(xmlConfig.Attributes["offset_Y"], m_OffsetY);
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
			// x outside [MinX, MaxX] returns false with res left at 0. By default the range is [0,
			// double.MaxValue], so negative x is rejected.
			if (x < m_MinX || x > m_MaxX)
			{
				return false;
			}

			// Example: K = 2, offsetX = 1, offsetY = 3, x = 0 gives 2·ln(1) + 3 = 3.
			res = m_KoefK * Math.Log(x + m_OffsetX) + m_OffsetY;
			return true;
		}
	}
}
