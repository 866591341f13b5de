/*
 * Names three characters by fixed int constants.
 */
namespace Evrilin.GtaV.Common
{
    public enum Characters : int
    {
        Michael = 225514697,
        Trevor = -1686040670,
        Franklin = -1692214353
    }
}
