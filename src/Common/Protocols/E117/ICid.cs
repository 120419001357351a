/*
 * Exposes a single Guid identifier of the implementing object.
 */
using System;

namespace QuataNex.Common.Protocols.E117
{
    public interface ICid
    {
        Guid Cid { get; }
    }
}
