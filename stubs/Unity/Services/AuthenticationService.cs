// Stand-in for Unity.Services.Authentication: anonymous sign-in for this process, which gives the player a fresh id.
using System;
using System.Threading.Tasks;
using Unity.Services.Core;

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();

        public string PlayerId { get; private set; }
        public bool IsSignedIn => PlayerId != null;

        /// <summary>Signs in once; a later call keeps the same player.</summary>
        public Task SignInAnonymouslyAsync() => ServiceRequest.Answer(() =>
        {
            if (UnityServices.State != ServicesInitializationState.Initialized)
                throw new InvalidOperationException("Unity Services must be initialized before signing in");
            return PlayerId ??= Guid.NewGuid().ToString("N").Substring(0, 28);
        });

        internal void Reset() => PlayerId = null;
    }
}
