namespace CPE_CommonBlocks.Thermodynamics.NaturalGas.GOST30319_Data
{
    /// <summary>
    /// Constants of the GOST 30319.2-2015 (AGA8-92DC) equation.
    /// </summary>
    public class ConstData
    {
        /// <summary>Molar gas constant, J/(mol·K) = kJ/(kmol·K), as in AGA Report No. 8 (1994).</summary>
        public double R = 8.31451;
        /// <summary>Temperature scale of the reduced temperature, K (the AGA8 coefficients are in kelvin).</summary>
        public double Lt = 1.0;
    }
}
