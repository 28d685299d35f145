/*
 * Input parameter values for writing. The abstract base holds a tag and a byte validity, and each
 * subclass adds a Value of one type: float, bool, int, long or DateTime.
 */
using System;

namespace Zenledor.DiagSrvInterface
{
    public abstract class InParameterBase
    {
        public string Tag { get; set; }
        public byte Validity { get; set; }
    }

    public class RegimeInParameter : InParameterBase
    {
        public float Value { get; set; }
        /// <summary>
        /// Only the float variant carries an event status next to its value.
        /// </summary>
        public EventStatuses EventStatus { get; set; }
    }

    public class BooleanInParameter : InParameterBase
    {
        public bool Value { get; set; }
    }

    public class Int32InParameter : InParameterBase
    {
        public int Value { get; set; }
    }

    public class Int64InParameter : InParameterBase
    {
        public long Value { get; set; }
    }

    public class DateTimeInParameter : InParameterBase
    {
        public DateTime Value { get; set; }
    }
}
