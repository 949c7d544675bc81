// Stand-in for the Addressables package (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement.AsyncOperations): an asset is loaded by its address as a blank placeholder.
using System;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>A blank asset of the type asked for, named by its address; the handle fails if no such asset can be made.</summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            try
            {
                var asset = (TObject)Activator.CreateInstance(typeof(TObject));
                if (asset is Object o) o.name = key.ToString();
                return new AsyncOperationHandle<TObject>(Task.FromResult(asset));
            }
            catch (Exception e) { return new AsyncOperationHandle<TObject>(Task.FromException<TObject>(e)); }
        }

        /// <summary>A placeholder holds nothing to free.</summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public readonly struct AsyncOperationHandle<TObject>
    {
        internal AsyncOperationHandle(Task<TObject> task) { Task = task; }
        public Task<TObject> Task { get; }
        public AsyncOperationStatus Status => Task.IsCompletedSuccessfully ? AsyncOperationStatus.Succeeded
            : Task.IsCompleted ? AsyncOperationStatus.Failed : AsyncOperationStatus.None;
        public TObject Result => Task.IsCompletedSuccessfully ? Task.Result : default;
        public Exception OperationException => Task.Exception?.InnerException;
    }
}
