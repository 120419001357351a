/*
 * Supplies the name GetPersistantCid hashes with the machine name.
 */
namespace QuataNex.Common.Protocols.E117
{
    public interface IAcnComponent
    {
        string ComponentName { get; }
    }
}
