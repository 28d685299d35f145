using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Полоса отображения для хвостов траекторий.
    /// </summary>
    [Guid("BE7493C3-1F8D-499a-BC1A-7805DFB84B72")]
    [ComVisible(true)]
    public interface IDtvDispersionRadius
    {
        /// <summary>
        /// Value and Active are independent, so a non-zero Value does not set Active.
        /// </summary>
        float Value { get; set; }
        bool Active { get; set; }
    }
}
