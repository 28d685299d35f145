using System;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Класс отображения в объектной модели текущих значений рассеивания между двумя параметрами
    /// </summary>
    [Serializable]
    public class ParamDependenceCurrentValuesDO
    {
        /// <summary>
        /// Физическая характеристика параметра на оси абсцисс
        /// </summary>
        public string XTag { get; set; }

        /// <summary>
        /// Физическая характеристика параметра на оси ординат
        /// </summary>
        public string YTag { get; set; }

        /// <summary>
        /// Значение на оси абсцисс
        /// </summary>
        public float XValue { get; set; }

        /// <summary>
        /// Значение на оси ординат
        /// </summary>
        public float YValue { get; set; }

        /// <summary>
        /// Валидность текущих значений
        /// </summary>
        public bool Validity { get; set; }

        /// <summary>
        /// Имеет ли значение данное текущее значение
        /// </summary>
        public bool HasValue { get; set; }

        /// <summary>
        /// Время получения текущего значения на оси абсцисс
        /// </summary>
        public DateTime XTime { get; set; }

        /// <summary>
        /// Время получения текущего значения на оси ординат
        /// </summary>
        public DateTime YTime { get; set; }

        /// <summary>
        /// Тип единиц измерения
        /// </summary>
        public int XUnitType { get; set; }

        /// <summary>
        /// Тип единиц измерения
        /// </summary>
        public int YUnitType { get; set; }
    }
}
