/*
 * Reads attributes on enum members and derives validation levels from them, treating an enum value
 * as a set of flags. GetValidationLevel rates one member, while HasError and GetHighestLevel walk
 * each nonzero defined member contained in a value and combine those ratings.
 */
using IOGuide2.Core.Attributes;
using IOGuide2.Core.Models;
using System;
using System.Reflection;

namespace IOGuide2.Core.Extensions
{
    public static class EnumExtensions
    {
        public static TAttribute GetAttribute<TAttribute>(this Enum enumValue)
               where TAttribute : Attribute
        {
            // The field is looked up by ToString, so a combined flags value such as "A, B" or an
            // undefined number finds no field and yields null.
            var field = enumValue.GetType().GetField(enumValue.ToString());
            if (field != null)
            {
                return field.GetCustomAttribute<TAttribute>(false);
            }
            return default;
        }

        public static ValidationLevel GetValidationLevel(this Enum enumValue)
        {
            if (Convert.ToInt32(enumValue) == 0)
                return ValidationLevel.Valid;

            var attr = enumValue.GetAttribute<ValidationSeverityAttribute>();
            if (attr is not null)
                return attr.Level;

            // A nonzero member without ValidationSeverityAttribute counts as Error.
            return ValidationLevel.Error;
        }

        public static bool HasError<T>(this T enumValue) where T : Enum 
        {
            if (!enumValue.Equals(default(T)))
            {
                foreach (T it in Enum.GetValues(typeof(T)))
                {
                    // HasFlag also matches defined composite members whose bits are all set. For
                    // example, A rated Warning plus B without an attribute gives true, because B
                    // falls back to Error.
                    if (!it.Equals(default(T)) && enumValue.HasFlag(it))
                    {
                        if (it.GetValidationLevel() == ValidationLevel.Error)
                            return true;

                    }
                }
            }

            return false;
        }

        public static ValidationLevel GetHighestLevel<T>(this T enumValue) where T : Enum
        {
            var highestLevel = ValidationLevel.Valid;
            if (enumValue.Equals(default(T)))
                return highestLevel;

            foreach (T it in Enum.GetValues(typeof(T)))
            {
                if (!it.Equals(default(T)) && enumValue.HasFlag(it))
                {
                    var level = it.GetValidationLevel();
                    if (level > highestLevel)
                        highestLevel = level;
                }
            }

            return highestLevel;
        }
    }
}
