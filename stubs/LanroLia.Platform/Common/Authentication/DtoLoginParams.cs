// Stand-in for the vendor platform: sign-in request.
using LanroLia.DTO;

namespace LanroLia.Common.Authentication.DTO
{
    /// <summary>Sign-in request: user name and password, or a previously issued token.</summary>
    public class DtoLoginParams : DtoBase
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public bool Autologin { get; set; }
        public string Token { get; set; }
    }
}
