using System.ComponentModel;
using System.Reflection;

namespace BRIVELIN.Core.Extensions;

public static class EnumExtensions
{
    /// <summary>
    /// The enum's number.
    /// </summary>
    public static int ToInt(this Enum value) => Convert.ToInt32(value);

    /// <summary>
    /// The enum's number, or null where there is no value.
    /// </summary>
    public static int? ToInt<T>(this T? value) where T : struct, Enum => value?.ToInt();

    /// <summary>
    /// The [Description] text, else the name.
    /// </summary>
    public static string ToDescription(this Enum value) =>
        value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
}
