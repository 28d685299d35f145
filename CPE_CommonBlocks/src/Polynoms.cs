/*
 * Evaluates a polynomial of up to two pieces on the range [Min, Max] and reports whether an
 * argument lies in that range. Coeff holds two sets of six coefficients. The first set applies up
 * to Point, and the second applies above Point only when Num is greater than 1. Status uses
 * inclusive bounds and returns bad or indef. Attr uses strict bounds, so X equal to Min gets indef
 * from Status but -1 from Attr.
 */
namespace CPE_CommonBlocks
{
    using System;
    using CPE_Lib;

    /// <summary>
    /// Штука, чтобы считать значения сложных (кусочнонепрерывных) нелинейных функций
    /// </summary>
    public class Polynoms
    {
        /// <summary>ID кривой</summary>
        public int ID { get; set; }
        /// <summary>Номер</summary>
        public int Num { get; set; }
        /// <summary>Минимальный</summary>
        public double Min { get; set; }
        /// <summary>Максимальное значение</summary>
        public double Max { get; set; }
        /// <summary>Точка изменения</summary>
        public double Point { get; set; }
        /// <summary>Сами коэффициенты</summary>
        public double[] Coeff { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public Polynoms()
        {
            ID = 0;
            Num = 0;
            Min = 0;
            Max = 0;
            Point = 0;
            // Twelve coefficients hold two six-term polynomials: indices 0–5 for the lower piece
            // and 6–11 for the upper piece.
            Coeff = new double[12];
        }

        /// <summary>
        /// Функция проверки нахождения числа в границах допустимого
        /// </summary>
        public CPE_ValidityDataTypes Status(double X)
        {
            if (((Min > X) || (X > Max)))
            {
                return CPE_ValidityDataTypes.bad;
            }
            return CPE_ValidityDataTypes.indef;
        }

        /// <summary>
        /// Вычисленное значение
        /// </summary>
        /// <param name="X">Входное значение</param>
        /// <returns>Результат</returns>
        public double Value(double X)
        {
            double result = 0.0;
            if (((Min <= X) 
                && (X <= Max)))
            {
                if (((Num > 1) 
                    && (Point < X)))
                {
                    // The upper piece has powers 0 to 5 of X. Example: Num=2, Point=5 and X=6 give
                    // Coeff[6]+Coeff[7]*6+…+Coeff[11]*6^5.
                    for (int i = 6; (i < 12); i += 1)
                    {
                        result += (Coeff[i] * Math.Pow(X, (i - 6)));
                    }
                }
                else
                {
                    for (int i = 0; (i < 6); i += 1)
                    {
                        result += (Coeff[i] * Math.Pow(X, i));
                    }
                }
            }
            else
            {
                // -999 marks an argument outside [Min, Max] instead of a computed value.
                result = -999;
            }
            return result;
        }

        /// <summary>
        /// Атрибут функции
        /// </summary>
        public int Attr(double X)
        {
            int result = -1;
            if (((Min < X) 
                && (X < Max)))
            {
                result = 0;
            }
            else
            {
                result = -1;
            }
            return result;
        }
    }
}
