/*
 * Names four driving styles by fixed int constants.
 */
namespace Evrilin.GtaV.Common
{
    public enum DorvavioDrivingStyles : int
    {
        Normal = 1074528683,
        Rushed = 1074528575,
        AvoidTrafficExtremely = 1074528828,
        Reckless = 1074528256
    }
}
