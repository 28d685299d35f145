/*
 * Defines a unit by name and id with a read-only range-limits object that callers edit in place
 * rather than replace.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenledor.DeviceTrendView
{
    /// <summary>
    /// Единица измерения: имя, id.
    /// </summary>
    [Guid("9C092E10-17BC-4d5a-A6C9-7EFB396F0623")]
    [ComVisible(true)]
    public interface IDtvUnitDescriptor
    {
        string Name { get; set; }
        uint Id { get; set; }

        IDtvUnitDataRangeLimits DataRangeLimits { get; }
    }
}
