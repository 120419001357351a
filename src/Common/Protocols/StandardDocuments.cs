/*
 * Names the standards that StandardDocument attributes tag protocol classes with.
 */
namespace QuataNex.Common.Protocols
{
    public enum StandardDocuments
    {
        E111,
        E117,
        E120,
        E131,
        E133,
        ArtNet,
        E137_1,
        E137_2,
        E137_3,
        E137_4,
        E137_5,
        E137_6,
        E137_7,
    }
}
