using System.Collections.Generic;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Преобразуемость единиц измерения
    /// </summary>
    public interface IConvertableUnits
    {
        /// <summary>
        /// Можно ли преобразовать единицу srcUnit в единицу dstUnit
        /// </summary>
        bool IsUnitsConvertable(UnitTypes srcUnit, UnitTypes dstUnit);

        /// <summary>
        /// Список единиц, в которые можно преобразовать единицу srcUnit
        /// </summary>
        void ListOfConvertableUnits(UnitTypes srcUnit, out List<UnitTypes> unitsList);
    }
}
