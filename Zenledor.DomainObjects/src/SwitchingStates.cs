/*
 * Tri-state switch value exposed to COM, with -1 marking an unknown state.
 */
namespace Zenledor.DomainObjects
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("593B7A16-FC16-4252-A10F-2A56DAF5FBD1"), ComVisible(true)]
    public enum SwitchingStates
    {
        Indeterminate = -1,
        SwitchedOff = 0,
        SwitchedOn = 1
    }
}
