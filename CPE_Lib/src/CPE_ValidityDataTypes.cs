namespace CPE_Lib
{
    /// <summary>
    /// Status of a value in a Slice. The blocks use two spellings for the same states: ISP writes
    /// good/indef, the output screen reads Valid/Questionable, and the cluster node accepts 0 (or
    /// Simulated) and writes Initial for its own usable results, so those names share values.
    /// </summary>
    public enum CPE_ValidityDataTypes
    {
        Valid = 0,
        good = Valid,
        Initial = Valid,
        Questionable,
        indef = Questionable,
        bad,
        missed,
        ValueOutOfRange,
        Simulated,
        Valid_and_Simulated,
        NotFlowUp,
        Async
    }
}
