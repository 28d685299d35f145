using System.Collections.Generic;
using System.IO;
using Xunit;
using ZENDADEX_FifoArraysData;

namespace Zenledor.Tests
{
    public class CyteNiaTests
    {
        static List<double> Row(params double[] values) { return new List<double>(values); }

        [Fact]
        public void RowsComeOutInTheOrderTheyWentIn_AndAnEmptiedStoreReturnsNullAndAcceptsRowsAgain()
        {
            var store = new ZENDADEX_FifoArraysData<double>(3, 5, new MemoryStream());
            Assert.Null(store.GetFirstElem());
            for (int round = 0; round < 2; round++)
            {
                store.Add(Row(1, 2));
                store.Add(Row(3));
                store.Add(Row(4, 5, 6));
                Assert.Equal(Row(1, 2), store.GetFirstElem());
                Assert.Equal(Row(3), store.GetFirstElem());
                Assert.Equal(Row(4, 5, 6), store.GetFirstElem());
                Assert.Null(store.GetFirstElem());
            }
        }

        [Fact]
        public void AFullStoreAndATooLongRowAreRefused()
        {
            var store = new ZENDADEX_FifoArraysData<double>(2, 3, new MemoryStream());
            Assert.False(store.Add(Row(1, 2, 3, 4)));
            Assert.True(store.Add(Row(1)));
            Assert.True(store.Add(Row(2)));
            Assert.False(store.Add(Row(3)));
            Assert.Equal(Row(1), store.GetFirstElem());
            Assert.True(store.Add(Row(4)));
            Assert.Equal(Row(2), store.GetFirstElem());
            Assert.Equal(Row(4), store.GetFirstElem());
        }

        [Fact]
        public void AStreamLeftByAnEarlierRunIsResumed_AForeignOneIsReset()
        {
            var stream = new MemoryStream();
            var first = new ZENDADEX_FifoArraysData<double>(3, 2, stream);
            first.Add(Row(1));
            first.Add(Row(2));
            first.Add(Row(3));
            first.GetFirstElem();

            var second = new ZENDADEX_FifoArraysData<double>(3, 2, stream);
            Assert.True(second.Add(Row(4)));
            Assert.Equal(Row(2), second.GetFirstElem());
            Assert.Equal(Row(3), second.GetFirstElem());
            Assert.Equal(Row(4), second.GetFirstElem());

            second.Add(Row(5));
            var otherBounds = new ZENDADEX_FifoArraysData<double>(4, 2, stream);
            Assert.Null(otherBounds.GetFirstElem());
        }
    }
}
