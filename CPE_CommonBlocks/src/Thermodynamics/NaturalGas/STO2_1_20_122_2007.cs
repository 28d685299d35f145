using System;

namespace CPE_CommonBlocks.Thermodynamics.NaturalGas
{
    /// <summary>
    /// Класс с расчетом физических параметров по методике STO2_1_20_122_2007
    /// </summary>
    class STO2_1_20_122_2007
    {
        /// <summary>
        /// R is the gas constant of air in kJ/(kg*K). Relative density is gas density over
        /// density_air.
        /// </summary>
        double R = 0.287, density_air = 1.2044;
        double Tabs = 273.15;

        private double density_relative_air(double density)
        {
            return density / density_air;
        }

        /// <summary>
        /// коэффициент сжимаемости z
        /// (формула 6)
        /// </summary>
        /// <param name="pressure_MPa">Давление газа, МПа</param>
        /// <param name="temperature_K">Температура газа, K</param>
        /// <param name="density">Плотность газа</param>
        public double z(double pressure_MPa, double temperature_K, double density)
        {
            double rel_density= density_relative_air(density);
            // Linear correlation. With 5 MPa, 283.2 K and relative density 0.6: (45*0.001624 +
            // 0.015)*1.3 = 0.1145, so z = 0.8855.
            double z_sov = 1.0 - ((10.2 * pressure_MPa - 6) * (0.00345 * rel_density - 0.000446) + 0.015) * (1.3 - 0.0144 * (temperature_K - 283.2));
            return z_sov;
        }

        /// <summary>
        /// Средний показатель адиабаты k
        /// (формула 7)
        /// </summary>
        public double k_ave(double P1_MPa, double P2_MPa, double t1_K, double t2_K, double dens_rel_air)
        {
            double t_ave_K = (t1_K + t2_K) / 2.0;
            // Polytropic exponent from the endpoint ratios. Equal pressures give division by zero.
            double m_ave = Math.Log10(t2_K / t1_K) / Math.Log10(P2_MPa / P1_MPa);
            double k_ave = 4.16 + 0.0041 * (t_ave_K - Tabs - 10.0) + 3.93 * (dens_rel_air / 1.2044 - 0.55) + 5.0 * (m_ave - 0.3);
            return k_ave / (k_ave - 1);
        }

        /// <summary>
        /// Плотность газа
        /// (формула 12)
        /// </summary>
        /// <param name="pressure_MPa">Давление газа, МПа</param>
        /// <param name="temperature_K">Температура газа, K</param>
        /// <param name="density">Плотность газа</param>
        public double density(double pressure_MPa, double temperature_K, double density)
        {
            // Local R shadows the field: the air constant is scaled to the gas through relative
            // density.
            double R = this.R / density_relative_air(density);
            // The factor 1000 turns MPa into kPa to match R in kJ/(kg*K).
            return pressure_MPa * 1000 / R/ temperature_K / z(pressure_MPa, temperature_K, density);
        }
    }
}
