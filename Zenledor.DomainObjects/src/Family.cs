using System;
using Zenledor.ASTDCommonInterfaces;
using System.Runtime.InteropServices;

namespace Zenledor.DomainObjects
{
    /// <summary>
    /// Представляет обертку для характеристики
    /// "Семейство".
    /// </summary>
    [Serializable]
	[Guid("89DB77B8-65C1-4705-B321-A088758389A8")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Family : Description, ICloneable, IASTDStreamSerializer
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса Family.
        /// </summary>
		public Family()
        {
        }

        #region ToString Member

        /// <summary>
        /// Переопределение метода object.ToString().
        /// Служит для преопределения представления экземпляра в строку
        /// соответственно заданным условиям.
        /// Возвращает XML-данные, уникально представляющие
        /// экземпляр.
        /// </summary>
        /// <returns>XML-данные.</returns>
        public override string ToString()
        {
            // The output holds only base data, wrapped in a class element named by the runtime
            // type.
            string Result = "<class name = \"" + GetType().FullName + "\">\n";
            Result += base.ToString();
            Result += "</class>";
            return Result;
        }
        #endregion

        #region ICloneable Member
        /// <summary>
        /// With AutoDual, COM clients bind to the public members by their layout, so adding or
        /// reordering members changes the interface they see. Clone copies only the base
        /// description, since Family adds no fields.
        /// </summary>
        public object Clone()
        {
            Family NewObj = new Family();
            this.DescriptionClone(NewObj);

            return NewObj;
        }
        #endregion

        #region IASTDStreamSerializer Members
        public void ReadFromStream(IASTDDeSerializerManager mng, System.IO.BinaryReader br)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
        public void WriteToStream(IASTDSerializerManager mng, System.IO.BinaryWriter bw)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
        #endregion
    }
}
