using System;
using Xunit;
using Zenledor.DomainObjects;
using Zenledor.DPE_Common;

namespace Zenledor.Tests
{
    public class DPE_CommonTests
    {
        [Fact]
        public void NodeClonedIntoRegisterKeepsTheRegisterNumber()
        {
            DateTime time = new DateTime(2026, 1, 2, 3, 4, 5);
            DataNodeDouble source = DataNodeDouble.CreateDataNodeDouble(7, 1.5, ValidityDataTypes.ValidityDataTypeGood, time);
            DataRegister register = new DataRegister(3) { Data = new DataNodeDouble { RegID = 3 } };
            Assert.Equal(ValidityDataTypes.ValidityDataTypeUndefined, register.Data.State);

            source.Clone(register.Data);
            Assert.Equal(new object[] { 3, 1.5, ValidityDataTypes.ValidityDataTypeGood, time },
                new object[] { register.Data.RegID, register.Data.Data, register.Data.State, register.Data.Time });

            DataNode plain = (DataNode)((DataNode)source).Clone();
            Assert.Equal(0, plain.Data);
            Assert.Equal(0, plain.RegID);
        }
    }
}
