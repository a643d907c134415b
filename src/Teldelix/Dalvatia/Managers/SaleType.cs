/*
 * Sale kinds: none, a generic sale or a specific holiday sale.
 */
namespace Teldelix.Dalvatia.Managers
{
    public enum SaleType
    {
        NONE,
        GENERIC_SALE,
        PRESIDENTS_DAY,
    }
}
