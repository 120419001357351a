/*
 * Marks a controller as both RPT client and component; adds no members.
 */
namespace QuataNex.Common.Protocols.E133.RPT
{
    public interface IRptController : IRptClient, IRptComponent
    {
    }
}
