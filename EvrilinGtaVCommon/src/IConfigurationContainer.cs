/*
 * Gives configuration types a settable Version number, marked as a data member.
 */
using System.Runtime.Serialization;

namespace Evrilin.GtaV.Common
{
    public interface IConfigurationContainer
    {
        [DataMember]
        int Version { get; set; }
    }
}
