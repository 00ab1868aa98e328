/*
 * The two orders that the View, Sort menu offers for the server tree.
 */
namespace RDCMan
{
    public enum ServerTreeSortOrder
    {
        ByTypeThenByName,
        ByName
    }
}
