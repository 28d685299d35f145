/*
 * Describes a parameter within a trend file: its 64-bit tag and time tag, a CRC32 value, a begin
 * and end time, and a value range.
 */
using System;
using System.Runtime.InteropServices;
using Zenledor.DomainObjects;

namespace Zenledor.Astd3DataFiles
{
    [ComVisible(true)]
    [Guid("B327248D-A8CA-45d6-9EC8-58A872EA5C3C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IParamTag3
    {
        Tag1 Tag64{get ; }
        uint CRC32 { get ; }
        DateTime BeginTime { get; set; }
        /// <summary>
        /// Unlike BeginTime, EndTime has no setter, so COM clients can only read it.
        /// </summary>
        DateTime EndTime {get ;}                    
        double MinValue {get ; set ; }
        double MaxValue { get ; set ;}
        Tag1 TimeTag { get; set; }
    }
}
