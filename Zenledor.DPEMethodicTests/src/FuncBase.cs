/*
 * Base for one-variable functions configured from XML; ParseDouble keeps the current value when an
 * attribute is absent, so constructor defaults survive Config.
 */
using System.Xml;
using Zenledor.VD_SCADA_CliSrvCommon;

namespace Zenledor.DPEMethodicTests
{
	public abstract class FuncBase
	{
		public abstract bool Config(XmlNode xmlConfig);
		public abstract bool Calculate(double x, out double res);

		protected double ParseDouble(XmlAttribute xmlAttribute, double oldValue)
		{
			if (xmlAttribute != null)
			{
				return Converters.ConvertStringToDouble(xmlAttribute.Value);
			}
			return oldValue;
		}
	}
}
