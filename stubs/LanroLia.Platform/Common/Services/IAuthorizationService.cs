// Stand-in for the vendor platform: sign-in service contract.
using LanroLia.Common.Authentication.DTO;

namespace LanroLia.Common.Services
{
    /// <summary>Signs users in and out and resolves session tokens.</summary>
    public interface IAuthorizationService
    {
        void Initialize(IServiceProvider services);
        OperationStatus<string> Login(DtoLoginParams loginParams);
        string RenewJwt(string token);
        bool Logout(string token);
        DtoUser FindUserByToken(string token);
        DtoUser FindUserById(string userId);
    }
}
