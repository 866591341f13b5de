/*
 * Checkpoint shapes for data-contract serialization, grouped as regular, round and normal. The
 * numeric values are not contiguous (0, 5 to 8, 10 to 15), so these members are not a plain index
 * range.
 */
using System;
using System.Runtime.Serialization;
using GTA.Math;

namespace Evrilin.GtaV.Common
{
    /// <summary>
    /// The DataContract and EnumMember attributes let DataContractSerializer write these values as
    /// member names.
    /// </summary>
    [DataContract]
    [Serializable]
    public enum CheckpointType
    {
        // Regular
        [EnumMember]
        Traditional = 0,
        [EnumMember]
        SmallArrow = 5,
        [EnumMember]
        DoubleArrow = 6,
        [EnumMember]

        TripleArrow = 7,
        [EnumMember]
        CycleArrow = 8,

        // Round
        [EnumMember]
        ArrowInCircle = 10,
        [EnumMember]
        DoubleArrowInCircle = 11,
        [EnumMember]
        TripleArrowInCircle = 12,
        [EnumMember]
        CycleArrowInCircle = 13,
        [EnumMember]
        CheckerInCircle = 14,

        // Normal
        [EnumMember]
        Arrow = 15
    }
}
