/*
 * What a visitor fee is paid in: nothing, money or passport.
 */
namespace Teldelix.Dalvatia.Defines
{
    public enum VisitorFeeType
    {
        Nothing,
        Money,
        Passport
    }
}
