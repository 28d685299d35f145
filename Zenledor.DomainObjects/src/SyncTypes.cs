/*
 * Edge-sync choices exposed to COM; values run -1, then 1 to 3, leaving 0 unnamed.
 */
namespace Zenledor.DomainObjects
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("8D9FB4F1-B9D0-4539-9A73-225D4F4BC23D"), ComVisible(true)]
    public enum SyncTypes
    {
        SincTypeUndefined = -1,
        SyncTypeNone = 1,
        SyncTypeFallingEdge,
        SyncTypeRisingEdge
    }
}
