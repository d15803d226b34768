// Stand-in for the vendor platform: date and time helpers.
namespace LanroLia.Utils
{
    /// <summary>Date and time helpers.</summary>
    public static class DateTimeHelper
    {
        /// <summary>Seconds since 1970-01-01 UTC. Unspecified kinds are treated as UTC.</summary>
        public static long ToUnixTimeSeconds(DateTime dateTime)
        {
            var utc = dateTime.Kind switch
            {
                DateTimeKind.Local => dateTime.ToUniversalTime(),
                DateTimeKind.Utc => dateTime,
                _ => DateTime.SpecifyKind(dateTime, DateTimeKind.Utc)
            };
            return new DateTimeOffset(utc).ToUnixTimeSeconds();
        }
    }
}
