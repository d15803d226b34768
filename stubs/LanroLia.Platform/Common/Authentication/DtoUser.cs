// Stand-in for the vendor platform: a platform user.
using LanroLia.DTO;

namespace LanroLia.Common.Authentication.DTO
{
    /// <summary>A platform user.</summary>
    public class DtoUser : DtoBase
    {
        public string Uid { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
    }
}
