using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace QuataNex.Common {
    /// <summary>
    /// Subclass of a buffer that allows you to notify when a property of the class changes.
    /// Used for raising events when a member changes and when something wants to listen.
    /// </summary>
    [DebuggerStepThrough]
    public class IBufferINotify : IBuffer, INotifyPropertyChanged
    {
        
        #region Constructors

        /// <summary>
        /// Create a buffer from the entire length of another buffer.
        /// Strongly ties this buffer to the other buffer.
        /// </summary>
        /// <param name="buffer">The byte array to create the buffer from.</param>
        public IBufferINotify(byte[] buffer) : base(buffer) { }

        /// <summary>
        /// Create a buffer from another buffer.
        /// Strongly ties this buffer to the other buffer.
        /// </summary>
        /// <param name="buffer">The byte array to create the buffer from.</param>
        public IBufferINotify(IBuffer buffer) : base(buffer) { }

        /// <summary>
        /// Create a buffer from an empty buffer with specified size.
        /// Strongly ties this buffer to the newly created empty buffer.
        /// </summary>
        /// <param name="bufferSize">The size of the buffer to be created.</param>
        public IBufferINotify(uint bufferSize) : base(bufferSize) { }

        /// <summary>
        /// Create a buffer from another buffer using a specified offset and length.
        /// Strongly ties this buffer to the other buffer.
        /// </summary>
        /// <param name="buffer">The buffer to create the buffer from.</param>
        /// <param name="offset">The offset in the original buffer to start copying.</param>
        /// <param name="length">The length of the original copy to take.</param>
        public IBufferINotify(IBuffer buffer, uint offset, uint length) : base(buffer, offset, length) { }

        /// <summary>
        /// Create a buffer from another byte array using a specified offset and length.
        /// Strongly ties this buffer to the other byte array.
        /// </summary>
        /// <param name="buffer">The byte array to create the buffer from.</param>
        /// <param name="offset">The offset in the original byte array to start copying.</param>
        /// <param name="length">The length of the original copy to take.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the given buffer is null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when the length wanted is too long for the buffer.</exception>
        public IBufferINotify(byte[] buffer, uint offset, uint length) : base(buffer, offset, length) { }
        
        /// <summary>
        /// Only the base parameterless constructor runs, so RawBuffer stays null and Length stays 0
        /// until SetBuffer is called, and every index is out of range until then.
        /// </summary>
        internal IBufferINotify() { }

        #endregion

        #region Events

        /// <summary>
        /// Event triggered when a peroperty on this object has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method which inform subscribers if a value has changed
        /// </summary>
        /// <param name="PropertyName">The property to notify the listeners about.</param>
        public void Change([CallerMemberName] string PropertyName = "")
        {
            // The handler is read once by the null-conditional call, so a subscriber removed on
            // another thread between the check and the call does not cause a null reference. With
            // no argument, CallerMemberName fills PropertyName with the name of the calling
            // member, which is normally the property setter that changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }

        #endregion
    }
}
