/// <summary>
/// Holds one shared static string-to-int map, null until assigned.
/// </summary>
class StringIndexCache
{
    internal static System.Collections.Generic.Dictionary<string, int> Indices = null;
};
