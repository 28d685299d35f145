using System;
using System.Collections.Generic;
using System.Linq;
using CPE_Lib;
using System.Diagnostics;

namespace CPE_CommonBlocks
{
    /// <summary>
    /// Обработка 1 уставки/выхода
    /// </summary>
    public class CPE_Output_Node
    {
		/// <summary>
		/// Both outputs start at 0.
		/// </summary>
		public CPE_Output_Node ()
		{
			this.res_min = res_good;
			this.res_error = res_good;
		}
        const double res_good=0.0;
        /// <summary>
        /// Номер элемента, входного массива данных
        /// </summary>
        public int position;
        /// <summary>
        /// Имя значения
        /// </summary>
        public int name_variable;

        /// <summary>
        /// Время в течении которого должен держатся сигнал,
        /// чтобы активировать выходное значение
        /// </summary>
        public TimeSpan time_start;
        /// <summary>
        /// Время в течении которого выходное значение будет установлено (после прихода 1 пакета вне уставки)
        /// </summary>
        public TimeSpan time_delay;

        /// <summary>
        /// Нижний предел
        /// </summary>
        public double Min;
        /// <summary>
        /// Верхний предел
        /// </summary>
        public double Max;
        /// <summary>
        /// Номер выходного сигнала (и признак необходимости обработки данной уставки)
        /// </summary>
        public int tag_out_error;

        /// <summary>
        /// Номер выходного сигнала для нижней уставки (не определен если 0)
        /// </summary>
        public int tag_out_min;

        /// <summary>
        /// Значение устанавливаемое в выходном сигнале (только на время выдержки time_delay)
        /// </summary>
        public double tag_value_error;

        /// <summary>
        /// Значение устанавливаемое в выходном сигнале (только на время выдержки time_delay)
        /// </summary>
        public double tag_value_min;

        /// <summary>
        /// Время последнего выхода за пределы для верхней уставки
        /// </summary>
        DateTime time_error;
        /// <summary>
        /// Время последнего выхода за пределы (для нижней уставки)
        /// </summary>
        DateTime time_min;
        /// <summary>
        /// Предыдущий шаг по времени (использывается для отслеживания прыжков времени)
        /// </summary>
        DateTime time_previous_step;

        /// <summary>
        /// Sets all time references to one moment, so hold times and gaps are measured from it.
        /// </summary>
        public void InitTime(DateTime time)
        {
            time_error = time;
            time_min = time;
            time_previous_step = time;
        }

		/// <summary>
		/// Метод обработки 1 входного сигнала
		/// </summary>
		/// <param name="error">1 если сигнал вышел за предел</param>
		/// <param name="res">Выходное значение сигнала (уже с учетом времени выдержки time_delay)</param>
		/// <param name="timeCurrent">Текущее время</param>
		/// <param name="timeLast">Время последнего выхода значения за пределы</param>
		void Check(bool error, ref double res, ref DateTime timeCurrent, ref DateTime timeLast, double tag_vl)
		{
			res = res_good;

			if (error)
			{
				// Example: time_start 5 s, time_delay 60 s, error since t = 0, timeLast = 0. At t
				// = 6 res becomes tag_vl and timeLast moves to 61. If the error persists, the next
				// tag_vl comes only after t = 66.
				if (timeCurrent - timeLast > this.time_start)
				{
					res = tag_vl;
					timeLast = timeCurrent + this.time_delay - this.time_start;
				}
			}
			else
			{
				// A good reading restarts the hold, except while timeLast lies more than
				// time_start ahead, as it does after a trigger.
				if (timeCurrent + this.time_start > timeLast)
					timeLast = timeCurrent;
			}
		}

        /// <summary>
        /// Метод, обработки данных
        /// </summary>
        /// <param name="inp"></param>
        public void SetValue(Slice inp)
        {
            // If the variable is absent, the outputs and time_previous_step stay unchanged.
            if (inp.Data[position].ContainsKey(name_variable))
            {
                double val = inp.Data[position][name_variable];
                CPE_ValidityDataTypes state = inp.DataStatus[position][name_variable];

                DateTime time_current_step = inp.Timestamp;

                if (this.tag_out_error > 0)
                {
                    inp.OutputStatus[tag_out_error] = CPE_ValidityDataTypes.Valid;
                    inp.OutputData[tag_out_error] = 0.0;
                }
                if (this.tag_out_min > 0)
                {
                    inp.OutputStatus[tag_out_min] = CPE_ValidityDataTypes.Valid;
                    inp.OutputData[tag_out_min] = 0.0;
                }

                bool out_spec_max, out_spec_min;
                // Valid and Questionable readings are checked against [Min, Max]. Any other status
                // sets out_spec_max instead.
                if ((state == CPE_ValidityDataTypes.Valid) || (state == CPE_ValidityDataTypes.Questionable))
                {
                    out_spec_max = false;
                    if ((val >= this.Min) && (val <= this.Max))
                        out_spec_min = false;
                    else
                        out_spec_min = true;
                }
                else
                {
                    out_spec_max = true;
                    out_spec_min = false;
                }

                // A gap between slices longer than time_start also sets out_spec_max. Example:
                // time_start 5 s with slices 10 s apart.
                if (time_current_step - this.time_previous_step > this.time_start)
                    out_spec_max = true;

                // A tag of 0 or less skips that output.
                if (this.tag_out_min > 0)
                {
                    Check(out_spec_min, ref this.res_min, ref time_current_step, ref this.time_min, this.tag_value_min);
                    inp.OutputData[this.tag_out_min] = res_min;
                }

                if (this.tag_out_error > 0)
                {
                    Check(out_spec_max, ref this.res_error, ref time_current_step, ref this.time_error, this.tag_value_error);
                    inp.OutputData[this.tag_out_error] = res_error;
                }

                this.time_previous_step = time_current_step;
            }
        }

        /// <summary>
        /// Текущее значение выхода нижней уставки
        /// </summary>
        double res_min;
        /// <summary>
        /// Текущее значение выхода верхней уставки
        /// </summary>
        double res_error;
    }

    /// <summary>
    /// Вывод сигналов уставок
    /// </summary>
    public class CPE_Output_Screen : SliceProcessing
    {
        public List<CPE_Output_Node> data;

		public bool first_process=true;

        public CPE_Output_Screen()
        {
            data = new List<CPE_Output_Node>();
        }
        /// <summary>
        /// Takes the node list of cfg_x itself, so both objects share the same nodes.
        /// </summary>
        public void Config(CPE_Output_Screen cfg_x, CPE_DataBlobAccess data_access)
        {
            this.data = cfg_x.data;
        }

        /// <summary>
        /// The largest output tag must index into OutputData. Example: tags 3 and 7 need a length
        /// of at least 8.
        /// </summary>
        public override void Init(Slice input)
        {
            int n = 0;
            for (int i = 0; i < data.Count; i++)
            {
                n = Math.Max(n, data[i].tag_out_error);
                n = Math.Max(n, data[i].tag_out_min);
            }

            if (n >= input.OutputData.Length)
                throw new ExceptionMethodicSto(
                  String.Format(@" Output_Screen обращается к {0} элементу (но Slice имеет только {1} элементов)",
                  n, input.OutputData.Length));
        }

        public override bool Process(Slice input)
        {
			bool result = false;

			// Without this, time_previous_step would be DateTime.MinValue, and the first slice
			// would count as a gap longer than time_start.
			if(first_process)
			{
				for (int i = 0; i < this.data.Count; i++)
				{
					this.data[i].InitTime(input.Timestamp);
				}
				first_process = false;
			}

            for (int i = 0; i < this.data.Count; i++)
            {
				this.data[i].SetValue(input);
            }

			// Always true.
			result = true;
            return result;
        }
    }
}
