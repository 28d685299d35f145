/*
 * Checks a slice's raw inputs against configured limits and writes the checked values, with their
 * statuses, into the slice's Data and DataStatus dictionaries under cfg.Position. Config must run
 * first. It stores the configuration and, when NameVariable is empty, maps each input index to
 * itself. Init then checks that every mapped input index exists and creates the output
 * dictionaries. Process fills each output variable from its input, or from a default, applies
 * min/max limits, and finally checks each variable against a curve band interpolated by Linear
 * from another output variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CPE_Lib;
using CPE_Enum_Constants;


namespace CPE_CommonBlocks
{
    /// <summary>
    /// Реализация алгоритма проверки входных данных на достоверность
    /// </summary>
    public class CPE_Process_ISP : SliceProcessing
    {
        /// <summary>
        /// Placeholder until Config replaces it with the caller's configuration object.
        /// </summary>
        CPE_CfgData_Process_ISP cfg = new CPE_CfgData_Process_ISP();

        /// <summary>
        ///  Конструктор по умолчанию
        /// </summary>
        public CPE_Process_ISP() : base()
        {
        }
        
        #region Вспомогательные функции
        /// <summary>
        /// Piecewise-linear interpolation of y over ascending x, clamped to the end values outside
        /// the range. Example: x={0,10,20}, y={0,100,400}, x_pr=15: the loop ends with i=2, giving
        /// 100+(300/10)*5=250.
        /// </summary>
        public double Linear(double x_pr, List<double> x, List<double> y)
        {
            double result = 0.0;
            int max_x = x.Count - 1;
            if (x_pr < x[0])
            {
                result = y[0];
            }
            else if (x_pr > x[max_x])
            {
                result = y[max_x];
            }
            else
            {
                int i = 1;
                // The loop stops at max_x, so the last segment is used when no earlier x exceeds
                // x_pr.
                for (; i < max_x; i++)
                {
                    if (x_pr < x[i]) { break; }
                }
                result = y[i - 1] + (y[i] - y[i - 1]) / (x[i] - x[i - 1]) * (x_pr - x[i - 1]);
            }

            return result;
        }
        #endregion

        #region основные функции
        /// <summary>
        /// Инициализация объекта
        /// </summary>
        /// <param name="confdata">Данные конфигурации</param>
        /// <param name="data_access">Доступ к данным</param>
        public void Config(CPE_CfgData_Process_ISP confdata, CPE_DataBlobAccess data_access)
        {
            // Первый шаг — сохранение значений конфигурации.
            cfg = confdata;

            // Дополнение конфигурации.
            if (cfg.NameVariable.Count == 0)
            {
                // With no explicit mapping, these seven per-input lists must all have the same
                // count before output i is mapped to input i.
                Func.Util_CheckSameNumberList(
                    "ISP.Config",
                    cfg.Attribute,
                    cfg.AttributeDefault,
                    cfg.AttrMax,
                    cfg.AttrMin,
                    cfg.DefaultValue,
                    cfg.Max,
                    cfg.Min
                );

                for (int i = 0; i < cfg.Attribute.Count; i++)
                    cfg.NameVariable.Add(i, i);
            }
            else
            {
                // An explicit mapping must also match the other lists in count. Its keys are
                // output indices and its values are input indices.
                Func.Util_CheckSameNumberList(
                    "ISP.Config",
                    cfg.Attribute,
                    cfg.AttributeDefault,
                    cfg.AttrMax,
                    cfg.AttrMin,
                    cfg.DefaultValue,
                    cfg.Max,
                    cfg.Min,
                    cfg.NameVariable
                );
            }
        }

        /// <summary>
        /// Инициализация модуля
        /// </summary>
        /// <param name="input">Данные для нерегулярной обработки. Это объект слайса</param>
        public override void Init(Slice input)
        {
            // Only mapped input indices are checked, and an index past InputData is allowed only
            // when its attribute is indef.
            foreach (int i in cfg.NameVariable.Values)
            {
                if (i >= input.InputData.Length && cfg.Attribute[i] != CPE_cfg_Attr.indef)
                {
                    string msg =
                        String.Format("ISP.Init => Неправильно инициализирован Slice или непраильно сконфигурирован блок ISP.\n") +
                        String.Format("(длинна массива InputData меньше чем задано в конфигурации:") +
                        String.Format("попытка блока ISP взять значения из InputData[{0}])", i);
                    Func.Util_Throw_Exception(msg);
                }
            }

            // The check keeps a repeated Init from failing on a duplicate Add. Data and DataStatus
            // are created together, so only Data is tested.
            if (!input.Data.ContainsKey(cfg.Position))
            {
                input.Data.Add(cfg.Position, new Dictionary<int, double>());
                input.DataStatus.Add(cfg.Position, new Dictionary<int, CPE_ValidityDataTypes>());
            }
        }

        /// <summary>
        /// Обработка
        /// </summary>
        /// <param name="input">Объект слайса</param>
        public override bool Process(Slice input)
        {
            bool result = false;

            // Every position in the slice is cleared, not only cfg.Position, so no value from the
            // previous call survives.
            foreach (int i in input.Data.Keys)
            {
                input.Data[i].Clear();
                input.DataStatus[i].Clear();
            }

            // Кладем на вход входные данные
            foreach (int i in cfg.NameVariable.Keys)
            {
                int j = cfg.NameVariable[i];
                // Only variables with the noAttr or Attr attribute read input. All others get
                // -111.0 and the missed status.
                if (CPE_cfg_Attr.noAttr == cfg.Attribute[j] || CPE_cfg_Attr.Attr == cfg.Attribute[j])
                {
                    if (CPE_ValidityDataTypes.indef == input.InputStatus[j]
                        || CPE_ValidityDataTypes.good == input.InputStatus[j])
                    {
                        // AlwaysSetConst replaces even a good input with DefaultValue and marks it
                        // good.
                        if (CPE_cfg_defValue.defAttrAlwaysSetConst == cfg.AttributeDefault[j])
                        {
                            input.Data[cfg.Position][i] = cfg.DefaultValue[j];
                            input.DataStatus[cfg.Position][i] = CPE_ValidityDataTypes.good;
                        }
                        else
                        {
                            input.Data[cfg.Position][i] = input.InputData[j];
                            input.DataStatus[cfg.Position][i] = input.InputStatus[j];
                        }
                    }
                    else
                    {
                        // A non-good input is replaced by DefaultValue, and marked good, only
                        // under BadSetConst or AlwaysSetConst.
                        if (CPE_cfg_defValue.defAttrBadSetConst == cfg.AttributeDefault[j]
                            || CPE_cfg_defValue.defAttrAlwaysSetConst == cfg.AttributeDefault[j])
                        {
                            input.Data[cfg.Position][i] = cfg.DefaultValue[j];
                            input.DataStatus[cfg.Position][i] = CPE_ValidityDataTypes.good;
                        }
                        else
                        {
                            input.Data[cfg.Position][i] = input.InputData[j];
                            input.DataStatus[cfg.Position][i] = input.InputStatus[j];
                            // The value is copied with its non-good status, and the min/max checks
                            // are skipped.
                            continue;
                        }
                    }

                    // Limits also apply to a substituted default. Example: Min=0 and Max=100 with
                    // value 120 gives bad.
                    if (cfg.AttrMin[j] == true && cfg.Min[j] > input.Data[cfg.Position][i])
                    {
                        input.DataStatus[cfg.Position][i] = CPE_ValidityDataTypes.bad;
                    }
                    if (cfg.AttrMax[j] == true && cfg.Max[j] < input.Data[cfg.Position][i])
                    {
                        input.DataStatus[cfg.Position][i] = CPE_ValidityDataTypes.bad;
                    }
                }
                else
                {
                    input.Data[cfg.Position][i] = -111.0;
                    input.DataStatus[cfg.Position][i] = CPE_ValidityDataTypes.missed;
                }
            }

            // This runs as a second pass so that the key variable k is already filled whatever the
            // order of the keys.
            foreach (int i in cfg.NameVariable.Keys)
            {
                int n_val = cfg.NameVariable[i];
                if (cfg.AttrMinMaxCurve[n_val])
                {
                    if (CPE_ValidityDataTypes.indef == input.DataStatus[cfg.Position][i]
                        || CPE_ValidityDataTypes.good == input.DataStatus[cfg.Position][i])
                    {
                        // k is an output index into the same cfg.Position dictionary, and the
                        // check runs only when that key value is good or indef.
                        int k = cfg.DictionaryMaxCurve[i];
                        if (CPE_ValidityDataTypes.indef == input.DataStatus[cfg.Position][k]
                            || CPE_ValidityDataTypes.good == input.DataStatus[cfg.Position][k])
                        {
                            double value_key = input.Data[cfg.Position][k];
                            double value = input.Data[cfg.Position][i];
                            // The value must lie between the min and max curves at the key value.
                            // Example: Par {0,10}, Min {5,15}, Max {50,70} with key 5 give the
                            // band 10..60, so 65 is marked bad.
                            if (Linear(value_key, cfg.MinMaxCurvePar[i], cfg.MinMaxCurveMin[i]) > value ||
                                Linear(value_key, cfg.MinMaxCurvePar[i], cfg.MinMaxCurveMax[i]) < value
                                )
                                input.DataStatus[cfg.Position][i] = CPE_ValidityDataTypes.bad;
                        }
                    }
                }
            }

            // Process returns true on every path that does not throw.
            result = true;

            return result;        // Обработка прошла успешно
        }
        #endregion

    }
}
