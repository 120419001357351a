namespace QuataNex.Common.Protocols.E120
{
    /// <summary>
    /// A sub-device of a responder seen from the controller side.
    /// </summary>
    public interface IRemoteRdmSubDevice
    {
        ushort SubDeviceIndex { get; }
    }
}
