using System;

namespace QuataNex.Common {
    /// <summary>
    /// An indexed property with an index of any type; the get function and set action decide what each index points at.
    /// </summary>
    public class IProperty<TIndex, TValue>
    {
        protected Func<TIndex, TValue> GetFunc;
        protected Action<TIndex, TValue> SetAction;

        public IProperty(Func<TIndex, TValue> getFunc, Action<TIndex, TValue> setAction)
        {
            GetFunc = getFunc;
            SetAction = setAction;
        }

        public virtual TValue this[TIndex i]
        {
            get { return GetFunc(i); }
            set { SetAction(i, value); }
        }
    }
}
