/*
 * Maps the SiLA parameter type names (ZalnoTo.SiLA.AllowedType) to the .NET types their values
 * are read as.
 */
using System;
using System.Collections.Generic;

namespace ZalnoTo.lanteTor.TypeManager
{
    public static class SiLATypeMap
    {
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>
            {
                {"Boolean", typeof(bool)},
                {"DateTime", typeof(DateTime)},
                {"Float32", typeof(float)},
                {"Float64", typeof(double)},
                {"Byte", typeof(sbyte)},
                {"Short", typeof(short)},
                {"Int32", typeof(int)},
                {"Int64", typeof(long)},
                {"unsignedByte", typeof(byte)},
                {"unsignedShort", typeof(ushort)},
                {"unsignedInt", typeof(uint)},
                {"unsignedLong", typeof(ulong)},
                {"String", typeof(string)},
                {"Duration", typeof(TimeSpan)}
            };

        /// <summary>
        /// Returns the .NET type of a SiLA parameter type name, or null for an unknown name.
        /// </summary>
        public static Type GetType(string parameterType)
        {
            Type type;
            return parameterType != null && Types.TryGetValue(parameterType, out type) ? type : null;
        }
    }
}
