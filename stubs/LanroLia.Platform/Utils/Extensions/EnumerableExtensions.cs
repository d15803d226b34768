// Stand-in for the vendor platform: enumerable extension methods.
namespace LanroLia.Utils.Extensions
{
    /// <summary>Extension methods for sequences.</summary>
    public static class EnumerableExtensions
    {
        /// <summary>True when the sequence is null or has no elements.</summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}
