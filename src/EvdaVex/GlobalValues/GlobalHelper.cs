using System;
using System.ComponentModel;

namespace EvdaVex.GlobalValues
{
    public static class GlobalHelper
    {
        public static string GetEnumDescription(Enum value)
        {
            // A flags combination or undefined value has no matching field, so element is null
            // here and the value's name or number is the text.
            var element = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] descriptionAttributes = (DescriptionAttribute[])element?.GetCustomAttributes(typeof(DescriptionAttribute), false) ?? new DescriptionAttribute[0];

            // Enum members without a DescriptionAttribute fall back to the member name, so every
            // enum value yields some text.
            return descriptionAttributes.Length > 0
                ? descriptionAttributes[0].Description
                : value.ToString();
        }
    }
}
