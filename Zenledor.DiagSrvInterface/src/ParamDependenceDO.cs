using System;
using System.Collections.Generic;

namespace Zenledor.DiagSrvInterface
{
    /// <summary>
    /// Класс отображения в объектной модели рассеивания между двумя параметрами
    /// </summary>
    [Serializable]
    public class ParamDependenceDO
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
        /// Значения параметра на оси абсцисс
        /// </summary>
        public IList<float> XValues { get; set; }

        /// <summary>
        /// Значения параметра на оси ординат
        /// </summary>
        public IList<float> YValues { get; set; }

        /// <summary>
        /// Использованные валидности при создании сущности
        /// </summary>
        public IList<byte> Validities { get; set; }

        /// <summary>
        /// Времена, совпадающих с соответствующими элементами коллекций XValues (YValues)
        /// </summary>
        public IList<long> XTimes { get; set; }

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
