using System;
using System.Diagnostics;

namespace QuataNex.Common {
    /// <summary>
    /// Class for creating read only properties that are accessed with two indexes.
    /// You will need to initialise this read only property by providing it with the appropriate get function.
    /// There is no set method, so the property can only be read from.
    /// </summary>
    [DebuggerStepThrough]
    public class MultiIndexReadOnlyProperty<TIndex1, TIndex2, TValue>
    {
        protected Func<TIndex1, TIndex2, TValue> GetFunc;

        #region Constructor
            
        /// <summary>
        /// Range or validity checks for the two indexes must live in getFunc, because the indexer
        /// passes both indexes to it unchanged and in the order given.
        /// </summary>
        public MultiIndexReadOnlyProperty(Func<TIndex1, TIndex2, TValue> getFunc)
        {
            this.GetFunc = getFunc;
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Gets the value at the given pair of indexes through the get function.
        /// </summary>
        public TValue this[TIndex1 i, TIndex2 j] => GetFunc(i, j);

        #endregion
    }
}
