/*
 * Wraps an express-diagnostics data object and reads one parameter by its Tag1 key, choosing the
 * accessor from the value type that object reports for it. Boolean, integer and file-time types
 * are treated as discrete and read through GetIntegerValue, while double, float and dtVar are
 * analog and read through GetFloatValue. GetValueAsString covers both kinds for display. Every
 * method asks for the value type afresh, so a caller can use IsDiscrete first to pick the typed
 * getter that will not throw.
 */
using System;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.DomainObjects;

namespace Zenledor.ASTDReportsGen
{
    class EdDataHelper
    {
        #region Fields

        /// <summary>
        /// Queried on every call: each method asks it for the parameter's type before reading the
        /// value.
        /// </summary>
        private IExpressDiagnostics m_EdData;

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="edData">Прокси-объект данных ED.</param>
        public EdDataHelper(IExpressDiagnostics edData)
        {
            m_EdData = edData;
        }

        #endregion

        #region Methods

        #region GetValueAsString

        /// <summary>
        /// Возвращает строковое значение заданного параметра.
        /// </summary>
        /// <param name="tag1">Идентификатор параметра (тег типа 1).</param>
        /// <param name="precision">Количество цифр после запятой для вещественных чисел.</param>
        /// <returns>Значение параметра в строковом представлении.</returns>
        public string GetValueAsString(Tag1 tag1, int precision)
        {
            switch (m_EdData.GetValueType(tag1))
            {
                case DataTypes.DataTypeBoolean: return m_EdData.GetValueAsBoolean(tag1).ToString();
                case DataTypes.DataTypeByte: return m_EdData.GetValueAsByte(tag1).ToString();
                case DataTypes.WordParam: return m_EdData.GetValueAsWord(tag1).ToString();
                case DataTypes.DataTypeInteger: return m_EdData.GetValueAsDword(tag1).ToString();
                // FromFileTime converts the stored UTC file time to local time, which is then
                // formatted as day.month.year with a 24-hour clock.
                case DataTypes.DataTypeFileTime: return DateTime.FromFileTime(m_EdData.GetValueAsFileTime(tag1)).ToString("dd.MM.yyyy HH:mm:ss");
                case DataTypes.DataTypeDouble:
                case DataTypes.DataTypeFloat:
                case DataTypes.dtVar:
                    // The value is rounded as a double with Math.Round's default to-even rule, and
                    // a precision outside 0 to 15 throws. Example: 3.14159 with precision 2 gives
                    // 3.14, written with the current culture's decimal separator.
                    return Math.Round(m_EdData.GetValueAsFloat(tag1), precision).ToString();
                default:
                    // Unrecognised types yield a placeholder string instead of an exception,
                    // unlike the typed getters below.
                    return "???";                    
            }
        }

        /// <summary>
        /// Определяет является ли заданный параметр дискретным.
        /// </summary>
        /// <param name="tag1">Идентификатор параметра (тег типа 1).</param>
        /// <returns>true - дискретный, false - аналоговый.</returns>
        public bool IsDiscrete(Tag1 tag1)
        {
            switch (m_EdData.GetValueType(tag1))
            {
                case DataTypes.DataTypeDouble:
                case DataTypes.DataTypeFloat:
                case DataTypes.dtVar:
                    return false;
                // Any other type counts as discrete, including types that GetValueAsString shows
                // as a placeholder, even though GetIntegerValue throws for types outside its own
                // list.
                default: return true;
            }
        }

        #endregion

        #region Функции доступа к значениям параметров

        /// <summary>
        /// Возвращает целочисленное значение заданного параметра.
        /// </summary>
        /// <param name="tag1">Идентификатор параметра (тег типа 1).</param>
        /// <returns>Целочисленное значение.</returns>
        public int GetIntegerValue(Tag1 tag1)
        {
            switch (m_EdData.GetValueType(tag1))
            {
                case DataTypes.DataTypeBoolean: return Convert.ToInt32(m_EdData.GetValueAsBoolean(tag1));
                case DataTypes.DataTypeByte: return m_EdData.GetValueAsByte(tag1);
                case DataTypes.WordParam: return m_EdData.GetValueAsWord(tag1);
                case DataTypes.DataTypeInteger: return Convert.ToInt32(m_EdData.GetValueAsDword(tag1));
                // unchecked keeps only the low 32 bits of the 64-bit file time, so large values
                // wrap instead of throwing.
                case DataTypes.DataTypeFileTime: return unchecked((int)m_EdData.GetValueAsFileTime(tag1));
                default: throw new InvalidCastException("EdDataHelper.GetDiscreteValue");
            }
        }

        public float GetFloatValue(Tag1 tag1)
        {
            switch (m_EdData.GetValueType(tag1))
            {
                case DataTypes.DataTypeDouble:
                case DataTypes.DataTypeFloat:
                case DataTypes.dtVar:
                    return m_EdData.GetValueAsFloat(tag1);
                // Accepts analog types only, so checking IsDiscrete first avoids this exception.
                default: throw new InvalidCastException("EdDataHelper.GetFloatValue");
            }
        }

        #endregion

        #endregion
    }
}
