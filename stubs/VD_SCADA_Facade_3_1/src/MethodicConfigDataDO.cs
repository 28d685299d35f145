// Stand-in for the VD-SCADA client facade (see README, "Stand-ins"): the configuration data of a
// methodic that CPE_Methodic.FillConfigData fills in, polynomial points by polynomial name and
// scalar constants by name.
using System.Collections.Generic;

namespace Zenledor.VD_SCADA_Facade_3_1
{
    public class PolinomPointDO : DataObject
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class MethodicConfigDataDO : DataObject
    {
        public MethodicConfigDataDO()
        {
            Polinoms = new Dictionary<string, ICollection<PolinomPointDO>>();
            ScalarX = new Dictionary<string, double>();
            ScalarY = new Dictionary<string, double>();
        }

        public Dictionary<string, ICollection<PolinomPointDO>> Polinoms { get; private set; }
        public Dictionary<string, double> ScalarX { get; private set; }
        public Dictionary<string, double> ScalarY { get; private set; }
    }
}
