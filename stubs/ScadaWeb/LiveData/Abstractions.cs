// Stand-in for the Webstation's sign-in and access contracts (host code, not rebuilt): tokens accepted from the host's settings.
using ScadaWeb.Abstractions;

namespace ScadaWeb.Abstractions
{
    public interface IJwtTokenService
    {
        /// <summary>Checks the token; if accepted, gives its session and user ids.</summary>
        bool IsAllowed(string token, ref string sessionId, ref string userId);
    }

    public interface IAccessRightsControl
    {
    }

    /// <summary>A signed-in user's session that a token stands for.</summary>
    public class SignIn
    {
        public string SessionId { get; set; }
        public string UserId { get; set; }
    }

    /// <summary>A plain sign-in: the accepted tokens are listed with their session and user ids.</summary>
    public class SignInTokenService : IJwtTokenService
    {
        private readonly IDictionary<string, SignIn> tokens;

        public SignInTokenService(IDictionary<string, SignIn> tokens)
        {
            this.tokens = tokens ?? new Dictionary<string, SignIn>();
        }

        public bool IsAllowed(string token, ref string sessionId, ref string userId)
        {
            if (token == null || !tokens.TryGetValue(token, out var signIn))
                return false;

            sessionId = signIn.SessionId;
            userId = signIn.UserId;
            return true;
        }
    }

    /// <summary>Access rights of the stand-in Webstation: the live data engine asks none.</summary>
    public class AccessRightsControl : IAccessRightsControl
    {
    }
}

namespace ScadaWeb.Abstractions.LiveData
{
    public interface ISessionLogoutService
    {
        /// <summary>Called when a session signs out.</summary>
        Task LogoutAsync(string sessionId);
    }
}
