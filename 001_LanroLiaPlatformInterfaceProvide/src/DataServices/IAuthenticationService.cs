/*
 * Declares the authentication data service. Its members validate a JWT into PlatformTokenInfo, log
 * in and return a string, log out and report success as a bool, renew a token asynchronously, and
 * look up the user behind a token.
 */
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.InterfaceProvider.Rest.Components;
using LanroLia.Common.InterfaceProvider.Rest.DataServices;
using System.Threading.Tasks;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices
{
    public interface IAuthenticationService : IDataService
    {
        PlatformTokenInfo ValidateToken(string jwtToken);

        string Login(DtoLoginParams loginParams);

        bool Logout(string token);

        Task<string> RenewTokenAsync(string token);

        DtoUser GetUserInfoByToken(string token);
    }
}
