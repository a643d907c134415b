/*
 * Casting state changes and requests, such as start, end and refusal.
 */
namespace Teldelix.Dalvatia.Defines
{
    public enum CastingAction
    {
        CastingStarted,
        CastingEnded,
        CastingNotAllowed,
        IsCasting,
        RequestToCast,
    }
}
