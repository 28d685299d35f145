/*
 * Exposes the last failure recorded by an object that reports errors instead of throwing.
 */
using System;

namespace Zenledor.AstdOnlineDevices
{
    public interface IExceptionInfo
    {
        Exception Error { get; }
    }
}
