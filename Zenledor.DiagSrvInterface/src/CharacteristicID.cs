using System;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Identifies a characteristic line by its type and its X and Y tags. The integral name has the
    /// form prefix-XTag-YTag; e.g. Base with tags T1 and T2 gives "B-T1-T2".
    /// </summary>
    public class CharacteristicID
    {
        /// <summary>
        /// Разделитель
        /// </summary>
        private const char SEPARATOR = '-';

        /// <summary>
        /// Формат интегрального строкового представления идентификатора характеристики
        /// </summary>
        private const string INTEGRAL_NAME_FORMAT = "{1}{0}{2}{0}{3}";

        /// <summary>
        /// Префикс, показывающий, что имя линии для базовой характеристики
        /// </summary>
        private const string BASE_CHARACTERISTIC_PREFIX = "B";

        /// <summary>
        /// Префикс, показывающий, что имя линии для эталонной характеристики
        /// </summary>
        private const string REFERENCE_CHARACTERISTIC_PREFIX = "E";

        /// <summary>
        /// Префикс, показывающий, что имя линии для номинала оси X
        /// </summary>
        private const string X_NOMINAL_PREFIX = "X";

        /// <summary>
        /// Префикс, показывающий, что имя линии для номинала оси Y
        /// </summary>
        private const string Y_NOMINAL_PREFIX = "Y";
        
        /// <summary>
        /// Имя регистрируемого параметра, лежащего на оси абсцисс
        /// </summary>
        public string XTag { get; set; }
        
        /// <summary>
        /// Имя регистрируемого параметра, лежащего на оси ординат
        /// </summary>
        public string YTag { get; set; }

        /// <summary>
        /// Тип характеристики
        /// </summary>
        public CharacteristicType Type { get; set; }

        /// <summary>
        /// Инициализация идентификатора по его интегральному строковому представлению
        /// </summary>
        /// <param name="charIntegralName">Интегральное строковое представление идентификатора характеристики</param>
        /// <returns>True - если разбор выполнен успешно, иначе false</returns>
        public bool ParseIntegralName(string charIntegralName)
        {
            // Throws on a null name. The prefix must be non-empty, because a separator at index 0
            // is rejected.
            int separatorIndex = charIntegralName.IndexOf(SEPARATOR);

            // Нет или некорректное местоположение разделителя
            if (separatorIndex <= 0)
                return false;

            string linePrefix = charIntegralName.Substring(0, separatorIndex);
            switch (linePrefix)
            {
                case BASE_CHARACTERISTIC_PREFIX:
                    Type = CharacteristicType.Base;
                    break;
                case REFERENCE_CHARACTERISTIC_PREFIX:
                    Type = CharacteristicType.Reference;
                    break;
                case X_NOMINAL_PREFIX:
                    Type = CharacteristicType.XNominal;
                    break;
                case Y_NOMINAL_PREFIX:
                    Type = CharacteristicType.YNominal;
                    break;
                default:
                    return false;
            }

            // XTag runs from after the first separator to the next one, so XTag cannot contain
            // '-', while YTag takes the rest and may. An empty XTag, as in "B--T2", is accepted.
            int fromTagPos = separatorIndex + 1;

            if (fromTagPos >= charIntegralName.Length)
                return false;

            int toTagPos = charIntegralName.IndexOf(SEPARATOR, fromTagPos);

            // Нет или некорректное местоположение разделителя
            if (toTagPos <= 0)
                return false;

            // An empty YTag is rejected. On a false return after the prefix check, Type has
            // already been changed while the tags keep their old values.
            int yTagStartPos = toTagPos + 1;
            if (yTagStartPos >= charIntegralName.Length)
                return false;

            XTag = charIntegralName.Substring(fromTagPos, toTagPos - fromTagPos);
            YTag = charIntegralName.Substring(yTagStartPos);
            return true;
        }

        /// <summary>
        /// Round-trips through ParseIntegralName only when XTag has no '-' and YTag is non-empty.
        /// An undefined Type leaves the prefix null, which string.Format renders as empty, giving
        /// "-T1-T2".
        /// </summary>
        public string GetIntegralName()
        {
            string linePrefix = null;
            switch (Type)
            {
                case CharacteristicType.Base:
                    linePrefix = BASE_CHARACTERISTIC_PREFIX;
                    break;
                case CharacteristicType.Reference:
                    linePrefix = REFERENCE_CHARACTERISTIC_PREFIX;
                    break;
                case CharacteristicType.XNominal:
                    linePrefix = X_NOMINAL_PREFIX;
                    break;
                case CharacteristicType.YNominal:
                    linePrefix = Y_NOMINAL_PREFIX;
                    break;
            }
            return string.Format(INTEGRAL_NAME_FORMAT, SEPARATOR, linePrefix, XTag, YTag);
        }
    }
}
