/*
 * Trend kinds stored as short: -1 marks an undefined type, and the defined kinds count up from
 * zero.
 */
namespace Zenledor.Astd3DataFiles
{
    public enum TrendTypes : short
    {
        TrendTypeUndefined = -1,
        TrendTypeParameter = 0,
        TrendTypeState     = 1,
        TrendTypeFlag      = 2,
    }
}
