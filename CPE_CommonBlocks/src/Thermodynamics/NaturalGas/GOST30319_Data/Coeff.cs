using System;
using System.Collections.Generic;


namespace CPE_CommonBlocks.Thermodynamics.NaturalGas.GOST30319_Data
{
    /// <summary>
    /// Коэффициенты и параметры для пересчета 
    /// </summary>
    public class Coeff
    {
        #region Константы и Таблицы

        /// <summary>
        /// Per-component tables are read at the same index as the mole-fraction list, so a
        /// composition must list components in table order.
        /// </summary>
        public ConstData constant = new ConstData();
        public TableData table = new TableData();
        
        #endregion

        #region Константы для расчета (изменяющиеся в зависимости от состава)
        /// <summary>
        /// Composition-dependent state, filled by CalcConst. Every public property method
        /// overwrites it first, so calls with different compositions must not run on one instance
        /// at the same time.
        /// </summary>
        double P0m, mu, Kx, G, Q, F, V;
        private List<double> D = new List<double>();
        private List<double> U = new List<double>();
        private List<double> C = new List<double>();
        private List<double> B = new List<double>();
        private List<   List< List<double>    >  > BNIJ = new List< List< List<double>    >  >();   
        private List<List<double>> E = new List<List<double>>();
        private List<List<double>> GIJ = new List<List<double>>();
        #endregion

        #region Внутренние функции
        /// <summary>
        /// Расчет среднемолярной массы
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        /// <returns>миликилограмм/мол</returns>
        private double MeanMolWeight(List<double> mol_fr)
        {
            // An empty composition gives 0 here.
            double MolWeight = 0.0;
            for (int i = 0; i < mol_fr.Count; i++)
            {
                MolWeight = MolWeight + mol_fr[i] * table.A1["mu"][i];
            }
            return MolWeight;
        }
        /// <summary>
        /// Расчет приведенного давления
        /// </summary>
        /// <param name="pressure">МПа</param>
        private double pressure_pr(double pressure)
        {
            // P0m is zero until CalcConst has run, so this is only meaningful after it.
            return pressure / P0m;
        }
        /// <summary>
        /// Расчет приведенной температуры
        /// </summary>
        /// <param name="temperature">K</param>
        private double temperature_pr(double temperature)
        {
            return temperature / constant.Lt;
        }
        #endregion

        #region Перевод из об в мольн
        /// <summary>
        /// Перевод из объемных долей в мольные
        /// </summary>
        /// <param name="vol_fr">Концентрация, шкала в объемных долях</param>
        public List<double> ConvertVolToMolFr(List<double> vol_fr)  
        {
            // Each volume fraction is divided by its Zc and the results are renormalised to sum to
            // 1. With fractions 0.9/0.1 and Zc 1.0/0.5, this gives 0.9/0.2, then 0.818/0.182. An
            // all-zero input gives 0/0 = NaN in every entry.
            List<double> mol_fr = new List<double>();
            double temp_sum = 0.0;
            for (int i = 0; i < vol_fr.Count; i++)
            {
                mol_fr.Add(vol_fr[i] / table.A1["Zc"][i]);
                temp_sum = temp_sum + mol_fr[i];
            }
            for (int i = 0; i < vol_fr.Count; i++)
            {
                mol_fr[i] = mol_fr[i] / temp_sum;
            }
            return mol_fr;
        }
        #endregion


        #region Расчет констант класса, изменяющихся в зависимости от концентрации

        /// <summary>
        /// Расчет константы (приведенной температуры) класса в приведенной величине в зависимости от концентрации 
        /// (нормального компонентного состава)
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private  double CalcConst_Kx(List<double> mol_fr)
        {
            // Kx is the fifth root of (sum x_i*K_i^2.5)^2 plus the pair correction. For a single
            // component at fraction 1 the pair loop is empty, so Kx equals that component's K.
            double Kx1 = 0.0;
            double sum1 = 0.0;
            for (int i = 0; i < mol_fr.Count; i++)
            {
                sum1 = sum1 + mol_fr[i] * Math.Pow(table.A1["K"][i], 2.5);
            }
            Kx1 = sum1 * sum1;
            double sum2 = 0.0;
            for (int i = 0; i < mol_fr.Count-1; i++)
            {
                for (int j = i + 1; j < mol_fr.Count; j++)
                {
                    sum2 = sum2 + Math.Pow(table.A1["K"][i] * table.A1["K"][j], 2.5) * mol_fr[i] * mol_fr[j]
                        * (Math.Pow(table.A2["K"][i][j], 5) - 1.0);
                }
            }
            // The 0.2 power undoes the fifth power built from the squared 2.5-power sum.
            Kx1 = Math.Pow(Kx1 + 2.0 * sum2, 0.2);
            return Kx1;
        }

        /// <summary>
        /// Расчет константы (молярной масс смеси) класса в зависимости от концентрации 
        /// (нормального компонентного состава)
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private double CalcConst_mu(List<double> mol_fr)
        {
            double mu1 = 0.0;

            for (int i = 0; i < mol_fr.Count; i++)
            {
                mu1 = mu1 + mol_fr[i] * table.A1["mu"][i]; 
            }

            return mu1;
        }

        /// <summary>
        /// Расчет константы (фактора квадрупольности) класса в зависимости от концентрации 
        /// (нормального компонентного состава)
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private double CalcConst_Q(List<double> mol_fr)
        {
            double Q1 = 0.0;
            for (int i = 0; i < mol_fr.Count; i++)
            {
                Q1 = Q1 + mol_fr[i] * table.A1["Q"][i];                             // (A.29)
            }
            return Q1;
        }

        /// <summary>
        /// Расчет константы (фактора асимметрии молекул) класса в зависимости от концентрации 
        /// (нормального компонентного состава)
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private double CalcConst_F(List<double> mol_fr)
        {
            double F1 = 0.0;
            for (int i = 0; i < mol_fr.Count; i++)
            {
                // Weighted by the square of each fraction, so a component at 0.5 contributes a
                // quarter of its F.
                F1 = F1 + mol_fr[i] * mol_fr[i] * table.A1["F"][i];                 // (A.30)
            }
            return F1;
        }

        /// <summary>
        /// Расчет константы (фактора ассоциации) класса в зависимости от концентрации 
        /// (нормального компонентного состава) 
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private double CalcConst_G(List<double> mol_fr)
        {
            double result = 0.0, result1 = 0.0;

            for (int i = 0; i < mol_fr.Count; i++)
            {
                result = result + mol_fr[i] * table.A1["G"][i];                                                         // (A.31)
            }

            result1 = 0.0;
            for (int i = 0; i < mol_fr.Count-1; i++)
            {   
                for (int j = i + 1; j < mol_fr.Count; j++)
                {
                    result1 = result1 + mol_fr[i] * mol_fr[j] * (table.A1["G"][i] + table.A1["G"][j])
                        * (table.A2["G"][i][j] - 1);                                                                    // (A.32)
                }
            }
            return result + result1;
        }

        /// <summary>
        /// Расчет константы (коэф. UV в молекулярном взаимодействии) класса в зависимости от концентрации 
        /// (нормального компонентного состава)
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private double CalcConst_V(List<double> mol_fr)
        {
            // Same structure as Kx, built from E instead of K. A pure component gives V equal to
            // its E.
            double sum1 = 0.0, V1 = 0.0;
            for (int i = 0; i < mol_fr.Count; i++)
            {
                sum1 = sum1 + mol_fr[i] * Math.Pow(table.A1["E"][i], 2.5);
            }
            sum1 = Math.Pow(sum1, 2);

            double sum2 = 0.0;
            for (int i = 0; i < mol_fr.Count - 1; i++)
            {
                for (int j = i + 1; j < mol_fr.Count; j++)
                {
                    sum2 = sum2 + mol_fr[i] * mol_fr[j] * Math.Pow(table.A1["E"][i] * table.A1["E"][j], 2.5)
                            * (Math.Pow(table.A2["V"][i][j], 5) - 1.0);
                }
            }
            V1 = Math.Pow(sum1 + 2 * sum2, 0.2);                                    // (A.33)
            return V1;
        }

        /// <summary>
        /// Расчет константы (коэффиценты таблицы) класса в зависимости от концентрации 
        /// (нормального компонентного состава)
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private List<double> CalcConst_C(List<double> mol_fr)
        {
            // Reads G, Q, F and V, so CalcConst must compute those before calling this. One entry
            // per term of table A3.
            List<double> result_list = new List<double>();
            for (int i = 0; i < table.A3["g"].Count; i++)
            {
                double result, result1, result2;
                result = Math.Pow(G + 1.0 - table.A3["g"][i], table.A3["g"][i]);
                // Q enters squared here, unlike G and F.
                result1 = Math.Pow(Q * Q + 1.0 - table.A3["q"][i], table.A3["q"][i]);
                result2 = Math.Pow(F + 1.0 - table.A3["f"][i], table.A3["f"][i]);
                                                                                     // (А.41)
                result_list.Add(result * result1 * result2 * Math.Pow(V, table.A3["u"][i]));
            }
            return result_list;
        }

        /// <summary>
        /// Расчет константы (эмпирический параметр тормозного потенциала молекулярного взаимодействия) класса в зависимости от концентрации 
        /// (нормального компонентного состава)
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private List<List<double>> CalcConst_E(List<double> mol_fr)
        {
            // Full square matrix over every table component, independent of how many fractions
            // were passed.
            List<List<double>> BIG_list = new List<List<double>>();
            for (int i = 0; i < table.A1["E"].Count; i++)
            {
                List<double> small_list = new List<double>();
                for (int j = 0; j < table.A1["E"].Count; j++)
                {
                    small_list.Add(table.A2["E"][i][j] * Math.Sqrt(table.A1["E"][i] * table.A1["E"][j]));    // (A.36)
                }
                BIG_list.Add(small_list);

            }
            return BIG_list;
        }

        /// <summary>
        /// Расчет константы класса (обобщенный фактор ассоциации для молекулярных пар) в зависимости от концентрации 
        /// (нормального компонентного состава)
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private List<List<double>> CalcConst_GIJ(List<double> mol_fr)
        {
            List<List<double>> BIG_list = new List<List<double>>();
            for (int i = 0; i < table.A1["E"].Count; i++)
            {
                List<double> small_list = new List<double>();
                for (int j = 0; j < table.A1["E"].Count; j++)
                {
                    small_list.Add(table.A2["G"][i][j] * (table.A1["G"][i] + table.A1["G"][j]) / 2.0);          // (A.37)
                }
                BIG_list.Add(small_list);
            }
            return BIG_list;
        }

        /// <summary>
        /// Расчет константы класса (поправочный коэффициент в расчетах, характеризующий интенсивность межмолекулярного взаимодействия)
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private List<List<List<double>>> CalcConst_BNIJ(List<double> mol_fr)
        {
            // Indexed [term][i][j]. Reads GIJ, so GIJ must already hold the current composition's
            // values.
            List<List<List<double>>> BIG_BIG_list = new List<List<List<double>>>();

            for (int k = 0; k < table.A3["g"].Count; k++)
            {
                List<List<double>> BIG_list = new List<List<double>>();
                for (int i = 0; i < table.A1["F"].Count; i++)
                {
                    List<double> small_list = new List<double>();
                    for (int j = 0; j < table.A1["F"].Count; j++)
                    {
                        double first, second, third, fourth, fifth;

                        first = Math.Pow(GIJ[i][j] + 1.0 - table.A3["g"][k], table.A3["g"][k]);                 // (А.39)
                        second = Math.Pow(table.A1["Q"][i] * table.A1["Q"][j] + 1.0 - table.A3["q"][k], table.A3["q"][k]);
                        third = Math.Pow(Math.Sqrt(table.A1["F"][i] * table.A1["F"][j]) + 1.0 - table.A3["f"][k], table.A3["f"][k]);
                        fourth = Math.Pow(table.A1["S"][i] * table.A1["S"][j] + 1.0 - table.A3["s"][k], table.A3["s"][k]);
                        fifth = Math.Pow(table.A1["W"][i] * table.A1["W"][j] + 1.0 - table.A3["w"][k], table.A3["w"][k]);

                        small_list.Add(first * second * third * fourth * fifth);
                    }
                    BIG_list.Add(small_list);
                }
                BIG_BIG_list.Add(BIG_list);
            }
            return BIG_BIG_list;
        }

        /// <summary>
        /// Расчет константы класса (коэфициент из таблицы этого же класса, вроде A.45?, 
        /// характеризующий давление, температуру в разных состояния для страницы 15)
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private List<double> CalcConst_B(List<double> mol_fr)
        {
            // Loops over every table component and reads mol_fr at those indices, so the fraction
            // list must be at least as long as the tables.
            List < double> BIG_list = new List<double>();
            for (int i = 0; i < table.A3["u"].Count; i++)
            {
                double result_sum = 0.0;
                for (int jj = 0; jj < table.A1["K"].Count; jj++)
                {
                    for (int kk = 0; kk < table.A1["K"].Count; kk++)
                    {
                        result_sum = result_sum + mol_fr[jj] * mol_fr[kk]
                                 * BNIJ[i][jj][kk] * Math.Pow(E[jj][kk], table.A3["u"][i])
                                 * Math.Pow(table.A1["K"][jj] * table.A1["K"][kk], 1.5);             // (А.42)
                    }
                }
                BIG_list.Add(result_sum);
            }
            return BIG_list;
        }
        
        /// <summary>
        /// Расчет константы класса (коэфициент из таблицы этого же класса, вроде A.44, 
        /// характеризующий давление, температуру в разных состояния для страницы 15)
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private List<double> CalcConst_D(List<double> mol_fr)
        {
            List<double> BIG_list = new List<double>();
            for (int i = 0; i < table.A3["u"].Count; i++)
            {
                double result_sum;
                // Terms 0-11 use only B, terms 12-17 also subtract C, and terms from 18 on get D =
                // 0.
                if (i < 12)
                {
                    result_sum = B[i] * Math.Pow(Kx, -3);
                }
                else if (i < 18)
                {
                    result_sum = B[i] * Math.Pow(Kx, -3) - C[i];
                }
                else
                {
                    result_sum = 0;
                }
                BIG_list.Add(result_sum);
            }
            return BIG_list;
        }

        /// <summary>
        /// Расчет константы класса (коэфициент из таблицы этого же класса, вроде A.46(?), 
        /// характеризующий давление, температуру в разных состояния для страницы 15)
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private List<double> CalcConst_U(List<double> mol_fr)
        {
            List<double> BIG_list = new List<double>();
            for (int i = 0; i < table.A3["u"].Count; i++)
            {
                double result_sum;
                // U mirrors D: zero for terms 0-11 and C for the rest, so terms 18 onward
                // contribute only through U.
                if (i < 12)
                {
                    result_sum = 0;
                }
                else
                {
                    result_sum = C[i];
                }
                BIG_list.Add(result_sum);
            }
            return BIG_list;
        }
        #endregion

        #region Базовые функции для MGERG

        /// <summary>
        /// Основная функция
        /// </summary>
        /// <param name="density_relative">Приведенная плотность газа</param>
        /// <param name="temperature_pr">Приведенная температура</param>
        private double A0(double density_relative, double temperature_pr)
        {
            double A = 0.0;
            for (int i = 0; i < table.A3["a"].Count; i++)
            {
                // D and U must come from CalcConst for the same composition, or A0 mixes two
                // gases.
                A = A + table.A3["a"][i] * Math.Pow(density_relative, table.A3["b"][i])
                    * Math.Pow(temperature_pr, -table.A3["u"][i])
                    * (table.A3["b"][i] * D[i] + (table.A3["b"][i] - table.A3["c"][i] * table.A3["k"][i] * Math.Pow(density_relative, table.A3["k"][i])) * U[i] * Math.Exp(-table.A3["c"][i] * Math.Pow(density_relative, table.A3["k"][i])));
            }
            return A;
        }

        /// <summary>
        /// Производная 1-го порядка от функции A0 по приведе ой плотности газа
        /// </summary>
        private double A1(double density_relative, double temperature_pr)
        {
            double A = 0;
            for (int i = 0; i < table.A3["a"].Count; i++)
            {
                A = A + table.A3["a"][i] * Math.Pow(density_relative, table.A3["b"][i])
                    * Math.Pow(temperature_pr, -table.A3["u"][i])
                    * ((table.A3["b"][i] + 1.0) * table.A3["b"][i] * D[i]
                    + ((table.A3["b"][i] - table.A3["c"][i] * table.A3["k"][i]
                    * Math.Pow(density_relative, table.A3["k"][i])) * (table.A3["b"][i] - table.A3["c"][i]
                    * table.A3["k"][i] * Math.Pow(density_relative, table.A3["k"][i]) + 1.0) - table.A3["c"][i] * table.A3["k"][i] * table.A3["k"][i] * Math.Pow(density_relative, table.A3["k"][i])) * U[i] * Math.Exp(-table.A3["c"][i] * Math.Pow(density_relative, table.A3["k"][i])));
            }
            return A;
        }

        /// <summary>
        /// Производная 2-го порядка от функции A0 по приведе ой плотности газа
        /// </summary>
        private double A2(double density_relative, double temperature_pr)
        {
            double A = 0;
            for (int i = 0; i < table.A3["a"].Count; i++)
            {
                A = A + table.A3["a"][i] * Math.Pow(density_relative, table.A3["b"][i])
                    * Math.Pow(temperature_pr, -table.A3["u"][i])
                    * (1 - table.A3["u"][i])
                    * (table.A3["b"][i] * D[i]
                    + (table.A3["b"][i] - table.A3["c"][i] * table.A3["k"][i] * Math.Pow(density_relative, table.A3["k"][i])) * U[i] * Math.Exp(-table.A3["c"][i] * Math.Pow(density_relative, table.A3["k"][i])));
            }
            return A;
        }

        /// <summary>
        /// Производная 3-го порядка от функции A0 по приведе ой плотности газа
        /// </summary>
        private double A3(double density_relative, double temperature_pr)
        {
            double A = 0;
            for (int i = 0; i < table.A3["a"].Count; i++)
            {
                A = A + table.A3["a"][i] * Math.Pow(density_relative, table.A3["b"][i])
                    * Math.Pow(temperature_pr, -table.A3["u"][i]) * table.A3["u"][i]
                    * (1 - table.A3["u"][i])
                    * (D[i] + U[i] * Math.Exp(-table.A3["c"][i] * Math.Pow(density_relative, table.A3["k"][i])));
            }
            return A;
        }

        /// <summary>
        /// Приведенная плотность газа
        /// (GOST 30319.2-96)
        /// </summary>
        /// <param name="pressure_MPa">Давление газа, МПа</param>
        /// <param name="temperature_K">Абсолютная температура газа, К</param>
        private double density_relative(double pressure_MPa, double temperature_K)
        {
            double epsilon = 0.000001;
            // The start value is twice the target, so the relative error is about 1 and the loop
            // always runs at least once for nonzero pressure. At zero pressure the test is 0/0 =
            // NaN, the loop is skipped and 0 is returned.
            double prev_pressure, calc_pressure = 2.0 * pressure_pr(pressure_MPa) * (1.0 + epsilon);

            double prev_density, calc_density;
            double calc_temperature = temperature_pr(temperature_K);

            // Starting guess is the ideal-gas reduced density.
            double density = 1000.0 * pressure_MPa * Math.Pow(Kx, 3) / constant.R / temperature_K; // 1.10


            // There is no iteration cap. The loop returns only when the relative pressure error is
            // at most 1e-6.
            while (Math.Abs(((calc_pressure - pressure_pr(pressure_MPa)) / pressure_pr(pressure_MPa))) > epsilon)  
            {
                prev_density = density;
                // Correction step: the reduced-pressure residual divided by (1 + A0).
                density = prev_density + (pressure_pr(pressure_MPa) / calc_temperature - (1.0 + A0(prev_density, calc_temperature)) * prev_density) / (1.0 + A0(prev_density, calc_temperature));  // 1.11
                calc_pressure = density * calc_temperature * (1 + A0(density, calc_temperature));   // 1.6
            }
            return density;
        }

        /// <summary>
        /// Теплота сгорания газа.
        /// Нормального компонентного состава при нормальных условиях
        /// </summary>
        /// <param name="MolFr">Концентрация, шкала в мольных долях</param>
        public double Qrn_molar(List<double> MolFr)
        {
            double result = 0;
            for (int i = 0; i < MolFr.Count; i++)
            {
                result = result + MolFr[i] * table.A1["Qrn"][i];
            }
            return result;
        }
        /// <summary>
        /// Теплота сгорания газа.
        /// Нормального компонентного состава при нормальных условиях
        /// </summary>
        /// <param name="MolFr">Концентрация, шкала в мольных долях</param>
        /// <returns> Дж/кг</returns>
        public double Qrn_mass(List<double> MolFr)
        {
            // Divides by the mean molar mass, so an empty or all-zero composition yields NaN.
            return Qrn_molar(MolFr) * 1000 / MeanMolWeight(MolFr); ;
        }

        #endregion
        
        #region Свойства газа
        /// <summary>
        /// ρ,кг/м^3. Плотность газа
        /// </summary>
        /// <param name="pressure_MPa">Давление газа, МПа</param>
        /// <param name="temperature_K">Температура газа, K</param>
        /// <param name="MolFr">Концентрация, шкала в мольных долях</param>
        public double density(double pressure_MPa, double temperature_K, List<double> MolFr)
        {
            // Пересчет констант 
            CalcConst(MolFr);

            // Приведенная плотность
            double density_relative_temp = density_relative(pressure_MPa, temperature_K);
            // Молярная масса газа
            double mu = MeanMolWeight(MolFr);
            // Converts reduced density back to mass density through the molar mass and Kx^-3.
            return mu * Math.Pow(Kx, -3) * density_relative_temp;
        }

        /// <summary>
        /// Коэффициент сжимаемости
        /// </summary>
        /// <param name="pressure_MPa">Давление газа, МПа</param>
        /// <param name="temperature_K">Температура газа, K</param>
        /// <param name="MolFr">Концентрация, шкала в мольных долях</param>
        public double z(double pressure_MPa, double temperature_K, List<double> MolFr)
        {
            // Пересчет констант 
            CalcConst(MolFr);
            return 1 + A0(density_relative(pressure_MPa, temperature_K), temperature_pr(temperature_K));
        }
        /// <summary>
        /// Показатель адиабаты
        /// </summary>
        /// <param name="pressure">Давление газа, МПа</param>
        /// <param name="temperature">Температура газа, K</param>
        /// <param name="MolFr">Концентрация, шкала в мольных долях</param>
        public double k(double pressure, double temperature, List<double> MolFr)
        {
            // Пересчет констант 
            CalcConst(MolFr);

            double density_relative_temp = density_relative(pressure, temperature);
            double temperature_pr_temp = temperature_pr(temperature); 
            // z() reruns CalcConst and the density iteration for the same inputs, so this call
            // does both twice.
            return (1 + A1(density_relative_temp, temperature_pr_temp) + (1 + A2(density_relative_temp, temperature_pr_temp)) * (1 + A2(density_relative_temp, temperature_pr_temp)) / (Cp(MolFr, temperature) - 1 + A3(density_relative_temp, temperature_pr_temp))) / z(pressure, temperature, MolFr);
        }
        #endregion

        #region Id_gas_C_P
        /// <summary>
        /// Расчет идеального газа
        /// </summary>
        /// <param name="temperature_K">Температура газа, K</param>
        private List<double> Cp_pr_element(double temperature_K)
        {
            double inv_temp = 1.0 / temperature_pr(temperature_K);
            double small = 0.000000000001;
            List<double> Result_list = new List<double>();
            for (int i = 0; i < table.A4["B"].Count; i++)
            {
                double current_result = 0.0;
                current_result = current_result + table.A4["B"][i];

                // Skips the term when sinh is near zero, avoiding 0/0. Cosh is never below 1, so
                // the cosh terms need no guard.
                if (small < Math.Abs(Math.Sinh(table.A4["D"][i] * inv_temp)))
                {
                    current_result = current_result + table.A4["C"][i] * Math.Pow(table.A4["D"][i] * inv_temp / Math.Sinh(table.A4["D"][i] * inv_temp), 2.0);   
                }
                else { current_result = current_result + 0; }

                current_result = current_result + table.A4["E"][i] * Math.Pow(table.A4["F"][i] * inv_temp / Math.Cosh(table.A4["F"][i] * inv_temp), 2.0);

                if (small < Math.Abs(Math.Sinh(table.A4["H"][i] * inv_temp)))
                {
                    current_result = current_result + table.A4["G"][i] * Math.Pow(table.A4["H"][i] * inv_temp / Math.Sinh(table.A4["H"][i] * inv_temp), 2.0);
                }
                else { current_result = current_result + 0; }

                current_result = current_result + table.A4["I"][i] * Math.Pow(table.A4["J"][i] * inv_temp / Math.Cosh(table.A4["J"][i] * inv_temp), 2.0);

                Result_list.Add(current_result);
            }
            return Result_list;
        }

        /// <summary>
        /// MolFr is indexed up to the A4 table length and must have at least that many entries.
        /// </summary>
        private double Cp(List<double> MolFr, double temperature_K)
        {
            List<double> Cp = new List<double>();
            Cp = Cp_pr_element(temperature_K);
            double Cp_gaz = 0.0;
            for (int i = 0; i < Cp.Count; i++)
            {
                Cp_gaz = Cp_gaz + Cp[i] * MolFr[i];
            }
            return Cp_gaz;
        }
        #endregion

        #region Сycle_for_calculation
        /// <summary>
        /// Расчет констант класса 
        /// </summary>
        /// <param name="mol_fr">Концентрация, шкала в мольных долях</param>
        private void CalcConst(List<double> mol_fr)
        {
            // Order matters: G, Q, F and V feed C; E and GIJ feed BNIJ; BNIJ and E feed B; B, C
            // and Kx feed D; C feeds U. Moving a line reads values left over from the previous
            // composition.
            Kx = CalcConst_Kx(mol_fr);
            Q = CalcConst_Q(mol_fr);
            F = CalcConst_F(mol_fr);
            G = CalcConst_G(mol_fr);
            V = CalcConst_V(mol_fr);
            C = CalcConst_C(mol_fr);
            E = CalcConst_E(mol_fr);            
            GIJ = CalcConst_GIJ(mol_fr);
            BNIJ = CalcConst_BNIJ(mol_fr);
            B = CalcConst_B(mol_fr);
            D = CalcConst_D(mol_fr);
            U = CalcConst_U(mol_fr);
            // Reduced-pressure scale, taken from Kx computed above.
            P0m = 0.001 * Math.Pow(Kx, -3) * constant.R * constant.Lt;
        }
        #endregion

    }
}
