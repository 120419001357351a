/*
 * Exposes a delegate as a read-only indexer: the base receives the getter and null, and each index
 * read returns GetFunc of that index.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace QuataNex.Common
{
    [System.Diagnostics.DebuggerStepThrough()]
    public class IReadOnlyProperty<TIndex, TValue> : IProperty<TIndex, TValue>
    {
        public IReadOnlyProperty(Func<TIndex, TValue> getFunc) : base(getFunc, null) { }
        public override TValue this[TIndex i]
        {
            get
            {
                return GetFunc(i);
            }
        }
    }
}
