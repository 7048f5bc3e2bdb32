/// <summary>
/// Holds one shared value per type T, readable and settable anywhere.
/// </summary>
public static class DefaultObject<T>
{
    public static T Value { get; set; }
}
