/*
 * Pedestrian categories with fixed, non-contiguous int values.
 */
namespace Evrilin.GtaV.Common
{
    public enum PedType
    {
        None = 0,

        Player = 1,
        Male = 4,
        Female = 5,
        Cop = 6,

        Swat = 27,
        Animal = 28,
        Army = 29
    }
}
