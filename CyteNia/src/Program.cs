/*
 * Drives a ZENDADEX_FifoArraysData<double> instance over a file stream. It opens or creates
 * test.dat and builds the structure on that stream. It then adds seven three-value lists, calls
 * GetFirstElem fifteen times without using the results, and adds five more identical lists before
 * the stream is disposed.
 */
using System.Collections.Generic;
using ZENDADEX_FifoArraysData;
using System.IO;

namespace CyteNia
{
    class Program
    {
        static void Main(string[] args)
        {
            ZENDADEX_FifoArraysData<double> testStruct;

            // OpenOrCreate does not truncate an existing test.dat, so the stream starts on
            // whatever bytes a previous run left in the file.
            using (FileStream fs = new FileStream("test.dat", FileMode.OpenOrCreate))
            {
                // The structure is built inside the using block so that every Add and GetFirstElem
                // call runs while fs is still open.
                testStruct = new ZENDADEX_FifoArraysData<double>(10, 5, fs);

                testStruct.Add(new List<double>() { 10, 20, 30});
                testStruct.Add(new List<double>() { 20, 30, 40 });
                testStruct.Add(new List<double>() { 30, 40, 50 });
                testStruct.Add(new List<double>() { 40, 50, 60 });
                testStruct.Add(new List<double>() { 50, 60, 70 });
                testStruct.Add(new List<double>() { 60, 70, 80 });
                testStruct.Add(new List<double>() { 70, 80, 90 });

                // Fifteen calls outnumber the seven lists added above, and each return value is
                // discarded.
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();
                testStruct.GetFirstElem();

                testStruct.Add(new List<double>() { 10, 20, 30});
                testStruct.Add(new List<double>() { 10, 20, 30 });
                testStruct.Add(new List<double>() { 10, 20, 30 });
                testStruct.Add(new List<double>() { 10, 20, 30 });
                testStruct.Add(new List<double>() { 10, 20, 30 });
            }
        }
    }
}
