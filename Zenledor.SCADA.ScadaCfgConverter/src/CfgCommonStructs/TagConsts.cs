/*
 * Groups numeric constants shared across the converter; ChannelExpressionMaker uses
 * VIBROPARAMCOUNT both as the highest accepted parameter number and as the count that makes a
 * channel's parameter set full.
 */
namespace Zenledor.SCADA.ScadaCfgConverter.CfgCommonStructs
{
    static class TagConsts
    {
        public const uint ELEMENTFIRST = 1000;
        public const uint ELEMENTDELTA = 1000;
        public const uint ELEMENTCOUNT = 16;

        public const uint VIBROPARAMBASE = 20000;
        public const uint VIBROPARAMDELTA = 1000;
        public const uint VIBROPARAMCOUNT = 31;
        public const uint TACHOPARAMFIRST = 205;
        public const uint TACHOPARAMCOUNT = 3;

        public const uint SAUPARAMFIRST = 400;
        public const uint SAUPARAMCOUNT = 100;

        public const ushort DEVICETAGBEGIN = 10;
        public const ushort DEVICETAGEND = 24;
        public const ushort RECOMBASE = 300;
    }
}
