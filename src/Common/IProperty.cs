using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QuataNex.Common {
    /// <summary>
    /// An indexed property over values held elsewhere: the get function, set action and has value function
    /// decide what each index points at. Enumerating yields each value from index 0 while the object still has a value there.
    /// </summary>
    public class IProperty<TValue> : IEnumerable<TValue>
    {
        protected Func<uint, TValue> GetFunc;
        protected Action<uint, TValue> SetAction;
        protected Func<uint, bool> HasValueFunc;

        protected IProperty() { }

        public IProperty(Func<uint, TValue> getFunc, Action<uint, TValue> setAction, Func<uint, bool> hasValueFunc)
        {
            GetFunc = getFunc;
            SetAction = setAction;
            HasValueFunc = hasValueFunc;
        }

        public TValue this[uint i]
        {
            get { return GetFunc(i); }
            set { SetAction(i, value); }
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            for (uint i = 0; HasValueFunc(i); i++)
                yield return GetFunc(i);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString()
        {
            return string.Join(" ", this.Select(v => v is byte b ? b.ToString("X2") : v?.ToString()));
        }
    }
}
