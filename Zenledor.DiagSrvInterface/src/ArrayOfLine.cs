/*
 * Plain data holders for characteristic curves: a Line pairs X and Y float arrays with a unit-type
 * code per axis, and ArrayOfLine bundles several Lines with NameDesc entries.
 */
namespace Zenledor.DiagSrvInterface
{
    public class NameDesc
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public class Characteristic : NameDesc
    {
        /// <summary>
        /// Data is typed as object, so a reader must cast it to whatever type the writer stored.
        /// </summary>
        public object Data { get; set; }
    }

    public class Nominal
    {
        public float Value { get; set; }
        public int UnitType { get; set; }
    }

    public class Line
    {
        public float[] X { get; set; }
        public float[] Y { get; set; }

        public int XUnitType { get; set; }
        public int YUnitType { get; set; }
    }

    public class ArrayOfLine
    {
        public Line[] Lines
        {
            get;
            set;
        }

        public NameDesc[] Description
        {
            get;
            set;
        }
    }
}
