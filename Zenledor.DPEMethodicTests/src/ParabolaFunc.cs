/*
 * Quadratic y = A·u² + B·u + C with u = x + offsetX. Each parameter comes from an optional XML
 * attribute, and x is evaluated only within [MinX, MaxX].
 */
using System;
using System.Xml;

namespace Zenledor.DPEMethodicTests
{
	//------------------------------------------------------------------------------
	//  Функция
	//------------------------------------------------------------------------------
	public class ParabolaFunc : FuncBase
	{
		double m_KoefA;
		double m_KoefB;
		double m_KoefC;
		double m_OffsetX;
		double m_MinX;
		double m_MaxX;

		public ParabolaFunc()
		{
			m_KoefA = 1;
			m_KoefB = 0;
			m_KoefC = 0;
			m_OffsetX = 0;
			// With the defaults the function is y = x², accepted over the whole double range.
			m_MinX = double.MinValue;
			m_MaxX = double.MaxValue;
		}

		/// <summary>
		/// Конфигурирование полинома
		/// </summary>
		public override bool Config(XmlNode xmlConfig)
		{
			m_KoefA = ParseDouble(xmlConfig.Attributes["koef_A"], m_KoefA);
			m_KoefB = ParseDouble(xmlConfig.Attributes["koef_B"], m_KoefB);
			m_KoefC = ParseDouble(xmlConfig.Attributes["koef_C"], m_KoefC);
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
			// For out-of-range x the method returns false and res stays 0, so a caller can tell a
			// rejected point from a computed zero.
			if (x < m_MinX || x > m_MaxX)
			{
				return false;
			}

			// Example: A = 1, B = 2, C = 3, offsetX = 1, x = 1 gives u = 2, so 4 + 4 + 3 = 11.
			res = m_KoefA * Math.Pow(x + m_OffsetX, 2) + m_KoefB * (x + m_OffsetX) + m_KoefC;

			return true;
		}
	}
}
