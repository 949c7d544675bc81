// Stand-in for Unity.Services.Core: initializes the online services of this process and answers their requests on the main loop.
using System;
using System.Threading;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Relay;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState
    {
        Uninitialized,
        Initialized
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }

        public static Task InitializeAsync() => ServiceRequest.Answer(() => State = ServicesInitializationState.Initialized);

        /// <summary>Signs out and forgets every lobby and relay allocation: the services of a fresh process.</summary>
        internal static void Reset()
        {
            State = ServicesInitializationState.Uninitialized;
            AuthenticationService.Instance.Reset();
            LobbyService.Instance.Reset();
            RelayService.Instance.Reset();
        }
    }

    /// <summary>
    /// Answers a service request. Made during a frame of the engine's main loop, the answer comes when the loop next runs
    /// await continuations, as a response over the network would come later; made outside the loop (from a test), at once.
    /// </summary>
    internal static class ServiceRequest
    {
        internal static Task<T> Answer<T>(Func<T> request)
        {
            var loop = SynchronizationContext.Current;
            if (loop == null || loop.GetType().Assembly != typeof(ServiceRequest).Assembly)
                return Run(request);
            var answer = new TaskCompletionSource<T>();
            loop.Post(_ =>
            {
                var result = Run(request);
                if (result.IsFaulted) answer.SetException(result.Exception.InnerException);
                else answer.SetResult(result.Result);
            }, null);
            return answer.Task;
        }

        static Task<T> Run<T>(Func<T> request)
        {
            try { return Task.FromResult(request()); }
            catch (Exception e) { return Task.FromException<T>(e); }
        }
    }
}
