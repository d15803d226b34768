// Stand-in for the vendor platform: result of a token check.
namespace LanroLia.Common.Authentication.DTO
{
    /// <summary>Result of a token check.</summary>
    public class PlatformTokenInfo
    {
        public bool IsValid { get; set; }
    }
}
