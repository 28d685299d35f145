/*
 * Moves whole files between the local machine and the server through the SCADA controller, and
 * shows or lists the results. SetParameters registers seven handlers under upper-case names, and
 * ExecuteTest picks one by the Function parameter. Download handlers create ClientFileName, write
 * the byte array returned by the controller into it, close it and then start it with
 * Process.Start. Upload handlers read ClientFileName into one array and send it under
 * ServerFileName. The folder-listing handler prints each returned name.
 */
using System;
using System.Collections.Generic;
using Zenledor.VD_SCADA_Facade_3_1;
using System.IO;
using System.Diagnostics;

namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
    /// <summary>
    /// Тесты:
    /// ServerFile
    /// </summary>
    sealed class ExecutorServerFileTests : ITestExecutor
    {
        /// <summary>
        /// Делегат к методу-обработчику тестовой функции
        /// </summary>
        private delegate void ExecuteTestDelegate();

        /// <summary>
        /// Хэш-таблица с назначениями (связями) функций на соответствующие методы-обработчики
        /// </summary>
        private readonly Dictionary<string, ExecuteTestDelegate> m_TestDelegates = new Dictionary<string, ExecuteTestDelegate>();

        /// <summary>
        /// Параметры тестируемой функции
        /// </summary>
        private TestParameters m_Parameters;

        /// <summary>
        /// Контроллер SCADA-фасада
        /// </summary>
        private SCADAController m_Controller;


        /// <summary>
        /// Установка параметров тестируемой функции
        /// </summary>
        /// <param name="controller">Контроллер SCADA-фасада</param>
        /// <param name="parameters">Параметры тестируемой функции</param>
        /// <remarks>Заполняет хэш-таблицу <see cref="ExecutorServerFileTests.m_TestDelegates">m_TestDelegates</see></remarks>
        public void SetParameters(SCADAController controller, TestParameters parameters)
        {
            // Every handler reads both fields, so SetParameters must run before ExecuteTest.
            m_Controller = controller;
            m_Parameters = parameters;

            // Keys are upper-cased, for example "LOADFROMFILE". A second SetParameters call on the
            // same instance throws on the duplicate key.
            m_TestDelegates.Add("GetMachineModelMnemonicScheme".ToUpper(), TestGetMachineModelMnemonicScheme);
            m_TestDelegates.Add("GetShopMnemonicScheme".ToUpper(), TestGetShopMnemonicScheme);
            m_TestDelegates.Add("LoadFromFile".ToUpper(), TestLoadFromFile);
            m_TestDelegates.Add("SaveToFile".ToUpper(), TestSaveToFile);
            m_TestDelegates.Add("LoadFromServerDataFile".ToUpper(), TestLoadFromServerDataFile);
            m_TestDelegates.Add("SaveToServerDataFile".ToUpper(), TestSaveToServerDataFile);
            m_TestDelegates.Add("GetAstdFolderFileList".ToUpper(), TestGetAstdFolderFileList);
        }


        /// <summary>
        /// Выполнение тестируемой функции
        /// </summary>
        /// <seealso cref="ExecutorServerFileTests.ExecuteTestDelegate"/>
        public void ExecuteTest()
        {
            // The lookup is case-sensitive: "SAVETOFILE" runs, while "SaveToFile" is rejected with
            // an ArgumentException.
            if (!m_TestDelegates.ContainsKey(m_Parameters.Function))
            {
                throw new ArgumentException(string.Format("Неизвестная функция для тестирования '{0}'", m_Parameters.Function));
            }

            m_TestDelegates[m_Parameters.Function]();
        }


        /* Далее следуют объявления методов-обработчиков тестовой функции */

        private void TestGetMachineModelMnemonicScheme()
        {
            // File.Create runs before the controller call and truncates any existing file, so if
            // the call throws, ClientFileName is left empty.
            using (Stream stream = File.Create(m_Parameters.ClientFileName))
            {
                byte[] fileBytes = m_Controller.GetMachineModelMnemonicScheme((uint)m_Parameters.ModelID);
                stream.Write(fileBytes, 0, fileBytes.Length);
            }
            // The file is started only after the using block has closed it, so all bytes are
            // written before it is opened.
            Process.Start(m_Parameters.ClientFileName);
            Console.WriteLine("Machine model mnemonic schema view started");
        }

        private void TestGetShopMnemonicScheme()
        {
            using (Stream stream = File.Create(m_Parameters.ClientFileName))
            {
                // Same pattern as the model scheme download, keyed by ShopID instead of ModelID.
                byte[] fileBytes = m_Controller.GetShopMnemonicScheme((uint)m_Parameters.ShopID);
                stream.Write(fileBytes, 0, fileBytes.Length);
            }
            Process.Start(m_Parameters.ClientFileName);
            Console.WriteLine("Shop mnemonic schema view started");
        }

        private void TestLoadFromFile()
        {
            using (Stream stream = File.Create(m_Parameters.ClientFileName))
            {
                // ServerFileName names the file on the server, and its bytes come back in one
                // array.
                byte[] fileBytes = m_Controller.LoadFromFile(m_Parameters.ServerFileName);
                stream.Write(fileBytes, 0, fileBytes.Length);
            }
            Process.Start(m_Parameters.ClientFileName);
            Console.WriteLine("File view started");
        }

        private void TestSaveToFile()
        {
            using (Stream stream = File.OpenRead(m_Parameters.ClientFileName))
            {
                // The buffer is sized to the full file length, and the upload happens while the
                // local file is still open.
                byte[] fileBytes = new byte[stream.Length];
                stream.Read(fileBytes, 0, fileBytes.Length);
                m_Controller.SaveToFile(m_Parameters.ServerFileName, fileBytes);
            }
            Console.WriteLine("Server file was saved");
        }

        private void TestLoadFromServerDataFile()
        {
            using (Stream stream = File.Create(m_Parameters.ClientFileName))
            {
                // ServerDataFileType is passed along with ServerFileName to choose the server file
                // to load.
                byte[] fileBytes = m_Controller.LoadAstdFileFromServer(m_Parameters.ServerDataFileType, m_Parameters.ServerFileName);
                stream.Write(fileBytes, 0, fileBytes.Length);
            }
            Process.Start(m_Parameters.ClientFileName);
            Console.WriteLine("File view started");
        }

        private void TestGetAstdFolderFileList()
        {
            // ServerDataFileType, Folder and FilterPattern are passed as given, and each returned
            // name prints on its own line.
            string[] files = m_Controller.GetAstdFolderFileList(m_Parameters.ServerDataFileType, m_Parameters.Folder, m_Parameters.FilterPattern);
            foreach (string fileName in files)
            {
                Console.WriteLine(fileName);
            }
        }

        private void TestSaveToServerDataFile()
        {
            using (Stream stream = File.OpenRead(m_Parameters.ClientFileName))
            {
                byte[] fileBytes = new byte[stream.Length];
                stream.Read(fileBytes, 0, fileBytes.Length);
                // Same read pattern as TestSaveToFile, but the bytes are sent through
                // SaveAstdFileToServer with ServerDataFileType.
                m_Controller.SaveAstdFileToServer(m_Parameters.ServerDataFileType, m_Parameters.ServerFileName, fileBytes);
            }
            Console.WriteLine("Server file was saved");
        }
    }
}
