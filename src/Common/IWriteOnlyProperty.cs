using System;
using System.Diagnostics;

namespace QuataNex.Common {
    /// <summary>
    /// Class for creating write only IProperty objects.
    /// You will still need to initialise this write only property by providing it with the appropriate set action.
    /// The get function has been set to null, so the property can only be written to.
    /// </summary>
    [DebuggerStepThrough]
    public class IWriteOnlyProperty<TIndex, TValue> : IProperty<TIndex, TValue>
    {
        #region Constructor

        /// <summary>
        /// Constructor calling the base class constructor with a set action. Sets the
        /// GetFunc to null.
        /// </summary>
        /// <param name="setAction">The action to store the given value at the requested index.</param>
        public IWriteOnlyProperty(Action<TIndex, TValue> setAction) : base(null, setAction) { }

        #endregion

        #region Accessors

        ///<inheritdoc />
        public override TValue this[TIndex i] { set => SetAction(i, value); }

        #endregion
    }
}
