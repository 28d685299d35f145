/*
 * Runs one configuration query against the SCADA controller per call and prints the result to the
 * console. SetParameters registers seventeen handlers under upper-case function names, and
 * ExecuteTest dispatches on the Function parameter, so SetParameters must run first. Each handler
 * reads its inputs from the stored parameters: shop, machine, element or point identifiers,
 * direction, handbook type or tags. Identifiers are passed as uint. Each handler makes one
 * synchronous controller call and prints either the result's ToString or each element of the
 * returned collection. None of these handlers initializes or finalizes trends or passes a time
 * range.
 */
using System;
using System.Collections.Generic;
using Zenledor.VD_SCADA_Facade_3_1;
using Zenledor.DomainObjects;

namespace Zenledor.VD_SCADA_Facade_3_1_Diag
{
    /// <summary>
    /// Тесты:
    /// Sdko2Config
    /// </summary>
    sealed class ExecutorSdko2ConfigTests : ITestExecutor
    {
        /// <summary>
        /// Делегат к методу-обработчику тестовой функции
        /// </summary>
        private delegate void ExecuteTestDelegate();

        /// <summary>
        /// Хэш-таблица с назначениями (связыванием) функций на соответствующие методы-обработчики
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
        /// <remarks>Заполняет хеш-таблицу <see cref="ExecutorSdko2ConfigTests.m_TestDelegates">m_TestDelegates</see></remarks>
        public void SetParameters(SCADAController controller, TestParameters parameters)
        {
            // Every handler reads both fields, so they must be set before ExecuteTest.
            m_Controller = controller;
            m_Parameters = parameters;

            // Keys are upper-cased names, for example "GETSYSTEMINFO". Dictionary.Add throws on a
            // repeated key, so a second SetParameters call on the same instance fails at this
            // line.
            m_TestDelegates.Add("GetSystemInfo".ToUpper(), TestGetSystemInfo);
            m_TestDelegates.Add("GetShopView".ToUpper(), TestGetShopView);
            m_TestDelegates.Add("GetMachinesInfo".ToUpper(), TestGetMachinesInfo);
            m_TestDelegates.Add("GetMachineWorkhours".ToUpper(), TestGetMachineWorkhours);
            m_TestDelegates.Add("GetMachineElements".ToUpper(), TestGetMachineElements);
            m_TestDelegates.Add("GetElementVibroPoints".ToUpper(), TestGetElementVibroPoints);
            m_TestDelegates.Add("GetMachineRegimePoints".ToUpper(), TestGetMachineRegimePoints);
            m_TestDelegates.Add("GetHandbooks".ToUpper(), TestGetHandbooks);
            m_TestDelegates.Add("GetParameters".ToUpper(), TestGetParameters);
            m_TestDelegates.Add("GetVibroPointParameters".ToUpper(), TestGetVibroPointParameters);
            m_TestDelegates.Add("GetRegimePointParameters".ToUpper(), TestGetRegimePointParameters);
            m_TestDelegates.Add("GetTachoPointParameters".ToUpper(), TestGetTachoPointParameters);
            m_TestDelegates.Add("GetMachineTachoPoints".ToUpper(), TestGetMachineTachoPoints);
            m_TestDelegates.Add("GetMachineDiscreteTags".ToUpper(), TestGetMachineDiscreteTags);
            m_TestDelegates.Add("GetVibroPointTags".ToUpper(), TestGetVibroPointTags);
            m_TestDelegates.Add("GetRegimePointTags".ToUpper(), TestGetRegimePointTags);
            // The key "GETREPORTPARAMETERADDITIONALPROPERTIES" maps to a handler that calls
            // GetReportParameterHandbooks, so the function name and the controller method differ.
            m_TestDelegates.Add("GetReportParameterAdditionalProperties".ToUpper(), TestGetReportParameterAdditionalProperties);
        }


        /// <summary>
        /// Выполнение тестируемой функции
        /// </summary>
        /// <seealso cref="ExecutorSdko2ConfigTests.ExecuteTestDelegate"/>
        public void ExecuteTest()
        {
            // The dictionary's default comparer is case-sensitive, so Function must match an
            // upper-cased key exactly: "GETSHOPVIEW" runs, while "GetShopView" is rejected with
            // the ArgumentException below.
            if (!m_TestDelegates.ContainsKey(m_Parameters.Function))
            {
                throw new ArgumentException(string.Format("Неизвестная функция для тестирования '{0}'", m_Parameters.Function));
            }

            // The handler runs on the calling thread, and any exception from the controller passes
            // straight out of ExecuteTest.
            m_TestDelegates[m_Parameters.Function]();
        }


        /* Далее следуют объявления методов-обработчиков тестовой функции */

        private void TestGetSystemInfo()
        {
            // Takes no identifiers; the whole result is printed through its ToString.
            Sdko2SystemInfoDO res = m_Controller.GetSystemInfo();
            Console.WriteLine(res.ToString());
        }

        private void TestGetShopView()
        {
            // Only ShopID is used here.
            Sdko2ShopViewDO res = m_Controller.GetShopView((uint)m_Parameters.ShopID);
            Console.WriteLine(res.ToString());
        }

        private void TestGetMachinesInfo()
        {
            // Each machine of the shop prints on its own line; an empty list prints nothing.
            IList<Sdko2MachineDO> res = m_Controller.GetMachinesInfo((uint)m_Parameters.ShopID);
            foreach (Sdko2MachineDO obj in res)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetMachineWorkhours()
        {
            // Returns a single object for one machine, printed whole rather than element by
            // element.
            Sdko2RepairWorkhoursDO res = m_Controller.GetMachineWorkhours((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID);
            Console.WriteLine(res.ToString());
        }


        private void TestGetMachineElements()
        {
            IList<Sdko2MachineElementDO> res = m_Controller.GetMachineElements((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID);
            foreach (Sdko2MachineElementDO obj in res)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetElementVibroPoints()
        {
            // Needs ElementID in addition to the shop and machine identifiers.
            IList<Sdko2VibroPointDO> res = m_Controller.GetElementVibroPoints((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.ElementID);
            foreach (Sdko2VibroPointDO obj in res)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetMachineRegimePoints()
        {
            IList<Sdko2RegimePointDO> res = m_Controller.GetMachineRegimePoints((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID);
            foreach (Sdko2RegimePointDO obj in res)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetHandbooks()
        {
            // Only HandbookType selects the records; no shop or machine is passed.
            IList<Sdko2StateRecordDO> res = m_Controller.GetHandbooks(m_Parameters.HandbookType);
            foreach (Sdko2StateRecordDO obj in res)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetMachineDiscreteTags()
        {
            // Each tag prints its text ID and numeric ID, so text ID "T1" with ID 5 gives "Tag: T1
            // [5]". The vibro and regime point tag handlers use the same format.
            IEnumerable<Tag1> res = m_Controller.GetMachineDiscreteTags((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID);
            foreach (var tag in res)
            {
                Console.WriteLine("Tag: {0} [{1}]", tag.TagTextID, tag.TagID);
            }
        }


        private void TestGetVibroPointTags()
        {
            // PointID picks the vibro point whose tags are listed.
            IEnumerable<Tag1> res = m_Controller.GetVibroPointTags((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID);
            foreach (var tag in res)
            {
                Console.WriteLine("Tag: {0} [{1}]", tag.TagTextID, tag.TagID);
            }
        }


        private void TestGetRegimePointTags()
        {
            // Same as the vibro point case, but for the regime point given by PointID.
            IEnumerable<Tag1> res = m_Controller.GetRegimePointTags((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID);
            foreach (var tag in res)
            {
                Console.WriteLine("Tag: {0} [{1}]", tag.TagTextID, tag.TagID);
            }
        }

        private void TestGetParameters()
        {
            // This overload takes only the shop, the machine and the tag array. Unlike the
            // retrospective GetParameters call, it passes no MinTime or MaxTime.
            IList<Sdko2ParameterDO> res = m_Controller.GetParameters((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, m_Parameters.Tags.ToArray());
            foreach (Sdko2ParameterDO obj in res)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetVibroPointParameters()
        {
            // Direction is passed along with PointID, as in the retrospective version, but without
            // a time range.
            IList<Sdko2ParameterDO> res = m_Controller.GetVibroPointParameters((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID, m_Parameters.Direction);
            foreach (Sdko2ParameterDO obj in res)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetRegimePointParameters()
        {
            IList<Sdko2ParameterDO> res = m_Controller.GetRegimePointParameters((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID);
            foreach (Sdko2ParameterDO obj in res)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetTachoPointParameters()
        {
            // Tacho point parameters are selected by PointID, in the same way as vibro and regime
            // points.
            IList<Sdko2ParameterDO> res = m_Controller.GetTachoPointParameters((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID, (uint)m_Parameters.PointID);
            foreach (Sdko2ParameterDO obj in res)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetMachineTachoPoints()
        {
            // Lists the machine's tacho points, one per line.
            IList<Sdko2TachoPointDO> res = m_Controller.GetMachineTachoPoints((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID);
            foreach (Sdko2TachoPointDO obj in res)
            {
                Console.WriteLine(obj.ToString());
            }
        }

        private void TestGetReportParameterAdditionalProperties()
        {
            // The result is printed through its ToString.
            ParameterViewHandbooks res = m_Controller.GetReportParameterHandbooks((uint)m_Parameters.ShopID, (uint)m_Parameters.MachineID);
            Console.WriteLine(res.ToString());
        }
    }
}
