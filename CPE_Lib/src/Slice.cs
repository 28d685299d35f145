using System;
using System.Collections.Generic;

namespace CPE_Lib
{
    /// <summary>
    /// One processing step of a methodic: the input and output registers with their statuses, and
    /// the blocks' own values, keyed by block position and then by variable name (an int).
    /// </summary>
    public class Slice
    {
        public DateTime Timestamp { get; set; }
        public double[] InputData { get; set; }
        public CPE_ValidityDataTypes[] InputStatus { get; set; }
        public double[] OutputData { get; set; }
        public CPE_ValidityDataTypes[] OutputStatus { get; set; }
        public Dictionary<int, Dictionary<int, double>> Data { get; private set; }
        public Dictionary<int, Dictionary<int, CPE_ValidityDataTypes>> DataStatus { get; private set; }

        public Slice(int inputCount, int outputCount)
        {
            InputData = new double[inputCount];
            InputStatus = new CPE_ValidityDataTypes[inputCount];
            OutputData = new double[outputCount];
            OutputStatus = new CPE_ValidityDataTypes[outputCount];
            Data = new Dictionary<int, Dictionary<int, double>>();
            DataStatus = new Dictionary<int, Dictionary<int, CPE_ValidityDataTypes>>();
        }
    }

    /// <summary>
    /// A block of a methodic that works on a Slice: Init once with the slice, then Process it on
    /// every step.
    /// </summary>
    public abstract class SliceProcessing
    {
        public virtual void Init(Slice input)
        {
        }

        public abstract bool Process(Slice input);
    }
}
