/*
 * Turns enum values into display text, as the import exception does for its stage caption and its
 * default message.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Autodesk.Electrical.Eclass.Common.Helpers
{
    public static class EnumHelper
    {
        /// <summary>
        /// The text of an enum value: its Description, else its name.
        /// </summary>
        public static string ToString(Enum value)
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // ValidationStatus.Success equals Correct, so the undecorated Success field is
                // passed over and Correct's "Correct" is still returned.
                if (Equals(field.GetValue(null), value) && field.GetCustomAttribute<DescriptionAttribute>() is DescriptionAttribute description)
                    return description.Description;
            }
            return value.ToString();
        }
    }
}
