using System;

namespace QuataNex.Common.Protocols.ArtNet.Exceptions
{
    /// <summary>
    /// Raised when an Art-Net packet cannot be read or written.
    /// </summary>
    public class ArtNetException : Exception
    {
        public ArtNetException(string message) : base(message) { }
    }
}
