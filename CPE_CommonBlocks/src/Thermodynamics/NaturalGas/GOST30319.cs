using System.Collections.Generic;
using CPE_CommonBlocks.Thermodynamics.NaturalGas.GOST30319_Data;

namespace CPE_CommonBlocks.Thermodynamics.NaturalGas
{
    /// <summary>
    ///  
    /// GOST 30319.2-96. Газ природный. Методы расчета физических свойств.
    /// Определение физических свойств природного газа для практических расчетов. Приложение А.
    /// Расчет коэффициента сжимаемости по МГЭРГ
    /// </summary>
    public class GOST30319
    {
        public List<string> name_component;
        private Coeff coefficient { get; set; }

        public GOST30319()
        {
            // One Coeff per instance. Every property call rewrites its composition constants, so
            // concurrent calls on one instance interfere.
            coefficient = new Coeff();
            name_component = coefficient.table.name;
        }
               
        /// <summary>
        ///  Перевод из объемных фракций в мольные
        /// </summary>
        /// <param name="VolFr">Объемная доля каждого компонента в составе</param>
        public List<double> ConvertVolToMolFr(List<double> VolFr)
        {
            // Result sums to 1 whatever the input total.
            return coefficient.ConvertVolToMolFr(VolFr);
        }
        #region Другие параметры

        /// <summary>
        /// Плотность газа
        /// </summary>
        /// <param name="pressure_MPa">Давление газа, МПа</param>
        /// <param name="temperature_K">Температура газа, K</param>
        /// <param name="MolFr">Мольная доля каждого компонента в составе</param>
        /// <returns> ρ,кг/м^3. </returns>
        public double density (double pressure_MPa, double temperature_K, List<double> MolFr)
        {
            // Recomputes all composition constants and iterates density on every call.
            return coefficient.density(pressure_MPa, temperature_K, MolFr);
        }
        
        /// <summary>
        /// Коэффициент сжимаемости
        /// </summary>
        /// <param name="pressure_MPa">Давление газа, МПа</param>
        /// <param name="temperature_K">Температура газа, K</param>
        /// <param name="MolFr">Мольная доля каждого компонента в составе</param>
        public double z(double pressure_MPa, double temperature_K, List<double> MolFr)
        {
            return coefficient.z(pressure_MPa, temperature_K, MolFr);
        }
        /// <summary>
        /// Показатель адиабаты
        /// </summary>
        /// <param name="pressure_MPa">Давление газа, МПа</param>
        /// <param name="temperature_K">Температура газа, K</param>
        /// <param name="MolFr">Мольная доля каждого компонента в составе</param>
        public double k(double pressure_MPa, double temperature_K, List<double> MolFr)
        {
            // Internally also computes z, repeating the density iteration.
            return coefficient.k(pressure_MPa, temperature_K, MolFr);
        }
        #endregion
       
        #region Теплоемкость, Другие величины
        /// <summary>
        /// Удельная теплота сгорания
        /// </summary>
        /// <param name="MolFr">Концентрация, шкала в мольных долях</param>
        /// <returns>кДж/кг</returns>
        public double Qrn(List<double> MolFr)
        {
            // Depends only on composition, not on pressure or temperature.
            return coefficient.Qrn_mass(MolFr);
        }
        #endregion

    }
}
