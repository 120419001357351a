namespace QuataNex.Common {
    /// <summary>
    /// A byte indexed property; IBuffer sets its functions over its byte array.
    /// </summary>
    public class IByte : IProperty<byte>
    {
        protected internal IByte() { }
    }
}
