using System;
using System.Collections.Generic;
using System.Linq;

namespace CPE_CommonBlocks.Thermodynamics.NaturalGas
{
    /// <summary>
    /// Natural gas properties by one of two methods, chosen by calling SetGost30319 or SetSTO. The
    /// delegates z, density, k_ave and z_ave stay null until one of them is called. Callers pass
    /// temperature in Celsius, and each delegate adds 273.15 to get kelvin.
    /// </summary>
    public class NaturalGas
    {

        public delegate double k_average(double pressure1, double pressure2, double temperature1, double temperature2);
        public delegate double z_density(double pressure, double temperature);

        /// <summary>
        /// Only SetGost30319 (which sets 0) and SetSTO (which sets 1) assign this.
        /// </summary>
        public int gost = 0; // 0 - если методика ГОСТ 30319.2-2015, 1 если СТО 2.1.20-047-2009
        private double dens_rel_air;

        private GOST30319 gost_30319 = new GOST30319(); // экземпляр класса для расчетов ГОСТ 30319 
        private STO2_1_20_122_2007 sto = new STO2_1_20_122_2007(); // Блок расчета для СТО 2.1.20-047 - 2009
        private List<double> MolFr = new List<double>(); // мольные доли компонентов

        public k_average k_ave, z_ave;
        public z_density z;
        public z_density density;

        /// <summary>
        /// Divides each value by the sum of all values. Example: {CH4: 9, N2: 1} gives {CH4: 0.9,
        /// N2: 0.1}. An empty dictionary gives an empty result. A zero sum gives NaN or infinite
        /// fractions.
        /// </summary>
        private Dictionary<string, double> normilize_fraction(Dictionary<string, double> Fraction)
        {
            // функция для нормировки поданного на вход словаря с компонентным составом природного газа
            // функция принимает на вход словарь с не нормированными значениями

            Dictionary<string, double> i_out = new Dictionary<string, double>();

            double sum = 0;
            foreach (double fraction_value in Fraction.Values)
            {
                double fraction_value_double = (double)fraction_value;
                sum = sum + fraction_value_double;
            }

            foreach (string key in Fraction.Keys)
            {
                i_out[key] = Fraction[key] / sum;
            }

            return i_out;
        }

        /// <summary>
        /// функция для создания списка компонентов на основе словаря долей
        /// </summary>
        /// <param name="Fraction">словарь долей</param>
        /// <returns></returns>
        private List<double> FracDictToList(Dictionary<string, double> Fraction)
        {
            //функция формирует список из чисел, в котором лежат доли отдельного компонента

            List<double> i_list = new List<double>();

            //проверка введенных в словарь значений (не должно существовать компонентов, которые не прописаны в константах)
            foreach (string key in Fraction.Keys)
            {
                // Any key not known to GOST 30319 throws here, before normalization.
                if (!gost_30319.name_component.Contains(key))
                {
                    string message = String.Format("Methodic_STO. Block NaturalGas. На вход подан словарь с элементом {0}. Константы не прописан в базе данных ГОСТ 30319. Исключите его из  входных данных", key);
                    throw new ExceptionMethodicSto(message);
                }
            }


            List<string> remove_key = new List<string>(); //список для записи ключей, которые необходимо будет удалить из словаря
            foreach (string key in Fraction.Keys)
            {
                if (gost_30319.name_component.Contains(key))
                {

                }
                else
                {
                    remove_key.Add(key);
                }
            }


            //удаление значений с неизвестными компонентами
            for (int i = 0; i < remove_key.Count; i++)
            {
                Fraction.Remove(remove_key[i]);
            }

            //нормировка словаря
            Dictionary<string, double> fraction_gost30319 = new Dictionary<string, double>();
            // Normalizing before mapping makes the list sum to 1 over the known components.
            fraction_gost30319 = normilize_fraction(Fraction);

            //создание списка компонентов на основе словаря
            for (int i = 0; i < gost_30319.name_component.Count; i++)
            {
                // List order follows gost_30319.name_component, because GOST30319 indexes MolFr by
                // that order. Components absent from the dictionary get 0.
                string name = gost_30319.name_component[i];

                if (fraction_gost30319.ContainsKey(name))
                {
                    i_list.Add(fraction_gost30319[name]);
                }
                else
                {
                    i_list.Add(0);
                }

            }

            return i_list;
        }


        /// <summary>
        /// Задача расчета ГОСТ 30319.2-2015
        /// </summary>
        /// <param name="Fraction">состав газа в мольных долях</param>
        /// <returns></returns>
        public bool SetGost30319(Dictionary<string, double> Fraction, bool bMolFr)
        {
            //Инициализация состава природного газа
            gost = 0;//указание для класса NaturalGas методика ГОСТ 30319-2015

            // When false, the dictionary is taken as volume fractions, normalized, and then
            // converted to mole fractions.
            if (bMolFr == true)
            {
                //функция для записи списка с не нормированным компонентным составом природного газа
                this.MolFr = FracDictToList(Fraction);
            }
            else
            {
                //функция для записи списка с неормированным объемным компонентным составом природного газа
                List<double> i_VolFr_List = FracDictToList(Fraction);
                MolFr = gost_30319.ConvertVolToMolFr(i_VolFr_List);
            }

            //проверка на нахождение в допустимом диапазоне
            double n_iC4 = 0;
            double n_iC5 = 0;
            // Composition limits. Returning false leaves gost and MolFr already replaced, while
            // delegates assigned by an earlier call stay in place.
            for (int i = 0; i < gost_30319.name_component.Count; i++)
            {
                if ("CH4" == gost_30319.name_component[i])
                {
                    if (MolFr[i] < 0.7)
                    {
                        return false;
                    }
                }

                if ("C2H6" == gost_30319.name_component[i])
                {
                    if (MolFr[i] > 0.1)
                    {
                        return false;
                    }
                }

                if ("C3H8" == gost_30319.name_component[i])
                {
                    if (MolFr[i] > 0.035)
                    {
                        return false;
                    }
                }

                if ("C6H14" == gost_30319.name_component[i])
                {
                    if (MolFr[i] > 0.001)
                    {
                        return false;
                    }
                }

                if ("N2" == gost_30319.name_component[i])
                {
                    if (MolFr[i] > 0.2)
                    {
                        return false;
                    }
                }

                if ("CO2" == gost_30319.name_component[i])
                {
                    if (MolFr[i] > 0.2)
                    {
                        return false;
                    }
                }

                // Both butane isomers are summed (limit 0.015), and both pentane isomers are
                // summed (limit 0.005).
                if ("uC4H10" == gost_30319.name_component[i] || "nC4H10" == gost_30319.name_component[i])
                {
                    n_iC4 += MolFr[i];
                }

                if ("uC5H12" == gost_30319.name_component[i] || "nC5H12" == gost_30319.name_component[i])
                {
                    n_iC5 += MolFr[i];
                }

                if (n_iC4 > 0.015 || n_iC5 > 0.005)
                {
                    return false;
                }


            }

            //инициализация свойств вещества      
            dens_rel_air = 0;

            // The lambdas read the MolFr field at call time, so a later change to MolFr changes
            // their results.
            z = (pressure_MPa, temperature_C) => gost_30319.z(pressure_MPa, temperature_C + 273.15, MolFr);
            density = (pressure, temperature_C) => gost_30319.density(pressure, temperature_C + 273.15, MolFr);
            // Arithmetic mean of k at the two states. Example: k1 = 1.30 and k2 = 1.32 give 1.31.
            k_ave = (p1, p2, t1_C, t2_C) =>
                {
                    double td1 = t1_C + 273.15;
                    double td2 = t2_C + 273.15;
                    double k1 = gost_30319.k(p1, td1, MolFr);
                    double k2 = gost_30319.k(p2, td2, MolFr);
                    return (k1 + k2) / 2;
                };
            z_ave = (p1, p2, t1_C, t2_C) =>
            {
                // Goes through the z delegate, so it uses whichever method set z.
                double z1 = z(p1, t1_C);
                double z2 = z(p2, t2_C);
                return (z1 + z2) / 2;
            };

            return true;
        }

        /// <summary>
        /// инициализация свойств потока газа согласно ГОСТ 30319.2-2015 (расчет объемного компонентного состава)
        /// </summary>
        /// <param name="VolFrDict">словарь, в котором записан объемный компонентный состав природного газа</param>
        /// <returns></returns>
        private void SetGost30319_VolFr(Dictionary<string, double> VolFrDict)
        {
            List<double> i_VolFr_List = FracDictToList(VolFrDict);
            MolFr = gost_30319.ConvertVolToMolFr(i_VolFr_List);
        }

        /// <summary>
        /// сюда идешь получаешь теплоту сгорания согласно ГОСТ 30319.2(3)-2015
        /// </summary>
        /// <returns></returns>
        public double Qrn()
        {
            // Uses the composition from SetGost30319. SetSTO sets MolFr to null.
            return gost_30319.Qrn(MolFr);
        }


        /// <summary>
        /// Задача расчета СТО
        /// </summary>
        /// <returns></returns>
        public bool SetSTO(double density_local)
        {
            gost = 1; //указание для класса NaturalGas методику СТО 2.1.20-047-2009

            // The STO method works from relative density only, so no composition is kept.
            MolFr = null;

            // density_local is captured, so each later call uses the relative density passed to
            // this call.
            z = (pressure_MPa, temperature_C) => sto.z(pressure_MPa, temperature_C + 273.15, density_local);
            density = (pressure_MPa, temperature_C) => sto.density(pressure_MPa, temperature_C + 273.15, density_local);
            k_ave = (p1, p2, t1_C, t2_C) =>
            {
                // Both states go to sto.k_ave in kelvin, and the averaging happens inside it.
                return sto.k_ave(p1, p2, t1_C + 273.15, t2_C + 273.15, density_local);
            };
            z_ave = (p1, p2, t1_C, t2_C) =>
            {
                double z1 = z(p1, t1_C);
                double z2 = z(p2, t2_C);
                return (z1 + z2) / 2;
            };

            return true;
        }
    }
}
