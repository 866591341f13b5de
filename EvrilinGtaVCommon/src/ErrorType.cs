/*
 * Result categories for data-contract serialization. The values are implicit (Undefined 0 up to
 * XmlException 7).
 */
using System;
using System.Runtime.Serialization;

namespace Evrilin.GtaV.Common
{
    [DataContract]
    [Serializable]
    public enum ErrorType
    {
        /// <summary>
        /// Undefined is 0, the default of an unset field, and is distinct from None.
        /// </summary>
        [EnumMember]
        Undefined,
        [EnumMember]
        None,
        [EnumMember]
        ArgumentException,
        [EnumMember]
        FileNotFound,
        [EnumMember]
        KeyNotFound,
        [EnumMember]
        SerializationException,
        [EnumMember]
        WrongVersion,
        [EnumMember]
        XmlException
    }
}
