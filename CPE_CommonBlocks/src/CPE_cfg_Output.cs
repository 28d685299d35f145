namespace CPE_CommonBlocks
{
    using System.Collections.Generic;

    /// <summary>
    /// Конфигурация одного выхода
    /// </summary>
    public class CPE_cfg_Output
    {
        /// <summary>
        /// Перечисление входных параметров, чтобы отправить в выход
        /// Каждый выход - это массив int
        /// </summary>
        public List<int[]> ListVariable { get; set; }

        /// <summary>
        /// Индексов, в котором положить значение
        /// </summary>
        public List<int> ListIndexOutput { get; set; }
        
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public CPE_cfg_Output()
        {
            // Lists start empty, not null, so callers can Add without checks.
            ListVariable = new List<int[]>();
            ListIndexOutput = new List<int>();
        }
    }
}
