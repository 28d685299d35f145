using System;
using System.Collections;

namespace CPE_Lib
{
    /// <summary>
    /// Helpers of the methodic blocks.
    /// </summary>
    public static class Func
    {
        /// <summary>
        /// Throws when the collections hold different numbers of items; where names the caller.
        /// </summary>
        public static void Util_CheckSameNumberList(string where, params ICollection[] lists)
        {
            for (int i = 1; i < lists.Length; i++)
            {
                if (lists[i].Count != lists[0].Count)
                    Util_Throw_Exception(String.Format(
                        "{0} => списки конфигурации разной длины: {1} элементов в списке 0, {2} в списке {3}",
                        where, lists[0].Count, lists[i].Count, i));
            }
        }

        public static void Util_Throw_Exception(string message)
        {
            throw new Exception(message);
        }
    }
}
