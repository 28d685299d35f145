using System;
using System.Runtime.InteropServices;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Представляет обертку для проверки объектов типа ParameterProperties на равенство.
    /// </summary>
    public class EquatableParameterProperties : IEquatable<EquatableParameterProperties>
    {
        /// <summary>
        /// The wrapped object is set once in the constructor and is never null.
        /// </summary>
        private readonly ParameterProperties m_ParameterProperties;

        /// <summary>
        /// Максимальное отличие значений параметров, чтобы их считали равными. 
        /// По умолчанию стоит значение 0.01F.
        /// </summary>
        public static float AccuracyComparison
        {
            get 
            {
                return EquatableParameterProperties.m_AccuracyComparison; 
            }
            set
            {
                // The lower bound keeps the tolerance positive. With 0 no two values could compare
                // equal, because the test is strict. The value is static, so changing it affects
                // every comparison in the process.
                if (value < 0.00001F)
                {
                    throw new ArgumentOutOfRangeException("DomainObjects.EquatableParameterProperties.AccuracyComparison"+
                        ": точность не может быть меньше 0.00001F");
                }
                EquatableParameterProperties.m_AccuracyComparison = value;
            }
        }
        private static float m_AccuracyComparison = 0.01F;

        /// <summary>
        /// Инициализирует новый экземпляр класса EquatableParameterProperties.
        /// </summary>
        /// <param name="parameterProperties">Объект свойств параметра.</param>
        /// <exception cref="ArgumentNullException">Исключительная ситуация: объект свойств параметра равен null.
        /// </exception>
        public EquatableParameterProperties(ParameterProperties parameterProperties)
        {
            if (parameterProperties == null)
            {
                throw new ArgumentNullException("EquatableParameterProperties: Объект свойств параметра не может быть null.");
            }
            m_ParameterProperties = parameterProperties;
        }

        /// <summary>
        /// Возвращает информацию о равенстве свойств двух объектов ParameterProperties
        /// с учетом фактического типа объекта и равенства наборов полос
        /// (порядок полос в наборах не учитывается).
        /// 
        /// Определяет, равен ли заданный объект текущему.
        /// </summary>
        /// <param name="other">Объект для сравнения с текущим объектом.</param>
        /// <returns>true(в ходе программы), если заданный объект равен текущему объекту; в противном случае — false.</returns>
        public bool EqualsBySmartPropSet(EquatableParameterProperties other)
        {
            if (!_PropertiesAreEqual(this.m_ParameterProperties, other.m_ParameterProperties))
            {
                return false;
            }

            // сравниваются свойства полос
            if (this.m_ParameterProperties as RemBandProperties != null)
            {
                // Relative bands are matched regardless of order. Each band on the left takes the
                // first unused equal band on the right. Example: left [A, B] and right [B, A]
                // gives A to right[1], then B to right[0].
                RemBandProperties remBand = this.m_ParameterProperties as RemBandProperties;
                RemBandProperties otherRemBand = other.m_ParameterProperties as RemBandProperties;
                // Equal counts make both flag arrays the same length, which the loops below rely
                // on.
                if (!(remBand.RelBandCount.Equals(
                    otherRemBand.RelBandCount)))
                {
                    return false;
                }

                bool[] lthsEqualedRelBands = new bool[remBand.RelBandCount];
                bool[] rthsEqualedRelBands = new bool[otherRemBand.RelBandCount];
                for (int i = 0; i < remBand.RelBandCount; i++)
                {
                    lthsEqualedRelBands[i] = false;
                    rthsEqualedRelBands[i] = false;
                }

                // counter follows i and counter_2 follows j, and both index the flag arrays.
                int counter = 0;
                int counter_2 = 0;
                for (int i = 0; i < remBand.RelBandCount; i++)
                {
                    counter_2 = 0;

                    RelBandProperties revBand = remBand.GetRelBand(i);
                    for (int j = 0; j < otherRemBand.RelBandCount; j++)
                    {
                        RelBandProperties otherRelBand = otherRemBand.GetRelBand(j);

                        // A right band already paired with an earlier left band is skipped, so no
                        // right band is used twice.
                        if (rthsEqualedRelBands[counter_2])
                        {
                            counter_2++;
                        }
                        else
                        {
                            if (_PropertiesAreEqual(revBand, otherRelBand))
                            {
                                lthsEqualedRelBands[counter] = true;
                                rthsEqualedRelBands[counter_2] = true;
                                break;
                            }
                            counter_2++;
                        }
                    }

                    // A left band with no free match ends the comparison at once.
                    if (lthsEqualedRelBands[counter] == false)
                    {
                        return false;
                    }
                    counter++;
                }
                // With equal counts and every left band paired to a distinct right band, all right
                // flags are set too.
                for (int i = 0; i < lthsEqualedRelBands.Length; i++)
                {
                    if (lthsEqualedRelBands[i] == false || rthsEqualedRelBands[i] == false)
                    {
                        return false;
                    }
                }
            }
 
            return true;
        }

        /// <summary>
        /// Возвращает информацию о равенстве свойств двух объектов ParameterProperties
        /// с учетом наборов полос и признака вычисляемого параметра.
        /// </summary>
        /// <param name="other">Объект для сравнения с текущим объектом.</param>
        /// <returns>true(в ходе программы), если заданный объект равен текущему объекту;
        /// в противном случае — false.</returns>
        public bool EqualsByFullPropSet(EquatableParameterProperties other)
        {
            if (!EqualsBySmartPropSet(other))
            {
                return false;
            }

            // The only difference from EqualsBySmartPropSet is that the calculated flag must also
            // agree.
            return this.m_ParameterProperties.IsCalculated.Equals(other.m_ParameterProperties.IsCalculated);
        }

        private bool _PropertiesAreEqual(ParameterProperties firstProperty, 
            ParameterProperties secondProperty)
        {
            // сравнение фактических типов через GUID
            Type firstType = firstProperty.GetType();
            Type secondType = secondProperty.GetType();
            // Actual types are compared through Type.GUID, so a base and a derived properties
            // object do not compare equal.
            if (!firstType.GUID.Equals(secondType.GUID))
            {
                return false;
            }
            // равенство единиц измерения
            if (!firstProperty.UnitType.Equals(secondProperty.UnitType))
            {
                return false;
            }
            // равенство типов параметра
            if (!firstProperty.ParameterValueType.Equals(secondProperty.ParameterValueType))
            {
                return false;
            }
            // равенство Guid'ов и ID
            if (firstProperty.ParameterValueType.Equals(ValueTypes.ValueTypePhase))
            {
                // Parent identity is compared only for phase values.
                if (!firstProperty.ParentGuid.Equals(secondProperty.ParentGuid))
                {
                    return false;
                }
                if (!firstProperty.ParentId.Equals(secondProperty.ParentId))
                {
                    return false;
                }
            }
            // равенство имен
            if (firstProperty.ParameterValueType.Equals(ValueTypes.ValueTypeFormula))
            {
                // Names are compared only for formula values, and the comparison is
                // case-sensitive.
                if (!firstProperty.Name.Equals(secondProperty.Name))
                {
                    return false;
                }
            }

            // сравнение полос
            if (firstProperty as BandProperties != null)
            {
                BandProperties firstBand = firstProperty as BandProperties;
                // The same type was established above, so this cast matches the first one.
                BandProperties secondBand = secondProperty as BandProperties;

                if (!firstBand.BandType.Equals(
                    secondBand.BandType))
                {
                    return false;
                }
                // Ranges are compared by magnitude, so -5.0 and 5.005 are equal at the default
                // 0.01.
                if (!_AccuracyEquals(
                    Math.Abs(firstBand.LowBandRange),
                    Math.Abs(secondBand.LowBandRange)))
                {
                    return false;
                }
                if (!_AccuracyEquals(
                    Math.Abs(firstBand.HighBandRange),
                    Math.Abs(secondBand.HighBandRange)))
                {
                    return false;
                }
                if (firstBand as RelBandProperties != null)
                {
                    RelBandProperties firstRelBand = firstBand as RelBandProperties;
                    RelBandProperties secondRelBand = secondBand as RelBandProperties;

                    // The rotation number must match exactly; only the multiplier uses the
                    // tolerance.
                    if (!firstRelBand.RotationNumber.Equals(
                        secondRelBand.RotationNumber))
                    {
                        return false;
                    }
                    if (!_AccuracyEquals(
                        firstRelBand.Multiplier,
                        secondRelBand.Multiplier))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private static bool _AccuracyEquals(float value1, float value2)
        {
            // NaN never equals anything, not even another NaN.
            if (float.IsNaN(value1) || float.IsNaN(value2))
            {
                return false;
            }
            // The test is strict. At the default 0.01, 1.000 and 1.009 are equal, but 1.00 and
            // 1.02 are not.
            return (Math.Abs(value1 - value2) < AccuracyComparison);
        }

        #region IEquatable<EquatableParameterProperties> Members

        /// <summary>
        /// Определяет, равен ли заданный объект текущему.
        /// </summary>
        /// <param name="other">Объект для сравнения с текущим объектом.</param>
        /// <returns>true(в ходе программы), если заданный объект равен 
        /// текущему объекту; в противном случае — false.</returns>
        public bool Equals(EquatableParameterProperties other)
        {
            // This checks reference identity only; the tolerant comparison is done by the EqualsBy
            // methods.
            return Object.ReferenceEquals(this, other);
        }
        #endregion
    }
}
