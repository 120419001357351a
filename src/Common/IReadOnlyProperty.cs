using System;
using System.Diagnostics;

namespace QuataNex.Common {
    /// <summary>
    /// Original class for creating read only IProperty objects.
    /// You will still need to initialise this read only property by providing it with the appropriate get function and has value function.
    /// The set method has been set to null, so when trying to set the property it will not find a set and terminate 
    /// the program. This was created solely because the original creation of this class was less thought out. 
    /// To make this class read only, the original idea was to subclass it and make the set throw an error or log.
    /// </summary>
    [DebuggerStepThrough]
    public class IReadOnlyProperty<TValue> : IProperty<TValue>
    {
        #region Constructor

        /// <summary>
        /// Constructor calling the base class constructor with a get function, and a has value function. Sets the
        /// SetAction to null.
        /// </summary>
        /// <param name="getFunc">The function to return the appropriate value based on the request index.</param>
        /// <param name="hasValueFunc">The function to determine whether the object still has a value at the index given.</param>
        public IReadOnlyProperty(Func<uint, TValue> getFunc, Func<uint, Boolean> hasValueFunc) : base(getFunc, null, hasValueFunc) { }

        #endregion

        #region Accessors

        ///<inheritdoc />
        public TValue this[uint i] => GetFunc(i);

        #endregion
    }
}
