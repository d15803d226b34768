// Stand-in for the vendor platform: sign-in service with users from configuration and in-memory tokens.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using LanroLia.Common.Authentication.DTO;
using Microsoft.Extensions.Configuration;

namespace LanroLia.Common.Services
{
    /// <summary>
    /// Sign-in stand-in: users are read from <c>PlatformAuthenticatorConfig:Users</c>; tokens are random
    /// strings kept in memory without expiry.
    /// </summary>
    public class PlatformAuthorizationService : IAuthorizationService
    {
        private const string UsersSection = "PlatformAuthenticatorConfig:Users";
        private const string InvalidCredentials = "Invalid user name or password.";
        private const string InvalidToken = "Invalid token.";

        private readonly List<UserEntry> _users;
        private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>(StringComparer.Ordinal);
        private IServiceProvider _services;

        public PlatformAuthorizationService(IConfiguration configuration)
        {
            ArgumentNullException.ThrowIfNull(configuration);
            var users = configuration.GetSection(UsersSection).Get<List<UserEntry>>() ?? new List<UserEntry>();
            _users = users.Where(u => u != null && !string.IsNullOrEmpty(u.Uid)).ToList();
        }

        /// <summary>Stores the service provider.</summary>
        public void Initialize(IServiceProvider services)
        {
            _services = services;
        }

        /// <summary>
        /// Signs in with a previously issued token (when <c>Token</c> is set) or with user name and password;
        /// returns a new token on success.
        /// </summary>
        public OperationStatus<string> Login(DtoLoginParams loginParams)
        {
            if (loginParams == null)
            {
                return OperationStatus<string>.Fail(InvalidCredentials);
            }
            if (!string.IsNullOrEmpty(loginParams.Token))
            {
                if (_tokens.TryGetValue(loginParams.Token, out var uid) && FindEntryById(uid) != null)
                {
                    return OperationStatus<string>.Success(IssueToken(uid));
                }
                return OperationStatus<string>.Fail(InvalidToken);
            }
            var user = _users.FirstOrDefault(u =>
                string.Equals(u.Name, loginParams.Username, StringComparison.OrdinalIgnoreCase)
                && loginParams.Password != null
                && string.Equals(u.Password, loginParams.Password, StringComparison.Ordinal));
            if (user == null || string.IsNullOrEmpty(loginParams.Username))
            {
                return OperationStatus<string>.Fail(InvalidCredentials);
            }
            return OperationStatus<string>.Success(IssueToken(user.Uid));
        }

        /// <summary>Replaces a known token by a new one; null for an unknown token.</summary>
        public string RenewJwt(string token)
        {
            if (string.IsNullOrEmpty(token) || !_tokens.TryRemove(token, out var uid))
            {
                return null;
            }
            return IssueToken(uid);
        }

        /// <summary>Forgets the token; returns whether it was known.</summary>
        public bool Logout(string token)
        {
            return !string.IsNullOrEmpty(token) && _tokens.TryRemove(token, out _);
        }

        /// <summary>The user owning the token, or null.</summary>
        public DtoUser FindUserByToken(string token)
        {
            if (string.IsNullOrEmpty(token) || !_tokens.TryGetValue(token, out var uid))
            {
                return null;
            }
            return FindUserById(uid);
        }

        /// <summary>The user with the given uid, or null.</summary>
        public DtoUser FindUserById(string userId)
        {
            var entry = FindEntryById(userId);
            return entry == null ? null : new DtoUser { Uid = entry.Uid, Name = entry.Name, Email = entry.Email };
        }

        private UserEntry FindEntryById(string userId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }
            return _users.FirstOrDefault(u => string.Equals(u.Uid, userId, StringComparison.Ordinal));
        }

        private string IssueToken(string uid)
        {
            while (true)
            {
                var token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(32));
                if (_tokens.TryAdd(token, uid))
                {
                    return token;
                }
            }
        }

        private sealed class UserEntry
        {
            public string Uid { get; set; }
            public string Name { get; set; }
            public string Email { get; set; }
            public string Password { get; set; }
        }
    }
}
