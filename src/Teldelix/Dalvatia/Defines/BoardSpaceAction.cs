/*
 * Actions tied to board spaces, from Nothing through purchase, rent, cards and jail.
 */
namespace Teldelix.Dalvatia.Defines
{
    public enum BoardSpaceAction
    {
        Nothing,
        Purchase,
        PayRent,
        TravelOnAirport,
        PickUpChance,
        PickUpDalvatia,
        GoToJail,
        GetOutOfJail,
    }
}
