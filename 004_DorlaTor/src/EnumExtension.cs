/*
 * Extends structs with ToDescription, which casts the value to Enum and returns Enumerations'
 * description for it.
 */
using System;
using BeltaLix.Enums;

namespace DorlaTor {
    public static class EnumExtension
    {
        public static string ToDescription<TEnum>(this TEnum EnumValue) where TEnum:struct
        {
            return Enumerations.GetEnumDescription((Enum)(object)EnumValue);
        }
    }
}
