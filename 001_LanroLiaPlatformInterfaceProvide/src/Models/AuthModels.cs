namespace LanroLia.Platform.InterfaceProvider.UpdateManager.Models
{
    /// <summary>
    /// Bearer token returned after a login.
    /// </summary>
    public class AuthData
    {
        /// <summary>Token with the "Bearer " prefix.</summary>
        public string Token { get; set; }
    }

    /// <summary>
    /// Login by user name and password, or by token.
    /// </summary>
    public class LoginData
    {
        /// <summary>User name.</summary>
        public string Username { get; set; }

        /// <summary>Password.</summary>
        public string Password { get; set; }

        /// <summary>Automatic login.</summary>
        public bool Autologin { get; set; }

        /// <summary>Token.</summary>
        public string Token { get; set; }
    }

    /// <summary>
    /// Login by a token that was issued before.
    /// </summary>
    public class LoginAuthData
    {
        /// <summary>Token.</summary>
        public string Token { get; set; }
    }

    /// <summary>
    /// The logged user.
    /// </summary>
    public class SessionInfo
    {
        /// <summary>User id.</summary>
        public string Uid { get; set; }

        /// <summary>User name.</summary>
        public string Username { get; set; }

        /// <summary>Email.</summary>
        public string Email { get; set; }
    }
}
