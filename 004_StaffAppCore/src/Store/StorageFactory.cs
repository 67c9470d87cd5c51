/*
 * Hands out item and list stores resolved from the Unity container, deletes their files, and
 * resets the app to a logged-out state. ResetAllStores first removes all local files and only then
 * loads, clears and saves the cached AppState. That order means the reset state is written after
 * the wipe, and it is then broadcast over MessagingCenter under the "AppState" name.
 */
using System.Threading.Tasks;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Messaging;
using Unity;
using Xamarin.Forms;
using System.Collections.Generic;

namespace StaffApp.Core.Store
{
    public class StorageFactory : IStorageFactory
    {
        private IUnityContainer _container;
        public StorageFactory(IUnityContainer container)
        {
            _container = container;
        }

        public void DeleteItemStore<TEntity>()
        {
            GetItemStore<TEntity>(false).Delete();
        }

        public void DeleteListStore<TEntity>()
        {
            GetListStore<TEntity>(false).Delete();
        }

        /// <summary>
        /// The returned task completes after the app state reset in the load callback has been
        /// stored.
        /// </summary>
        public Task ResetAllStores()
        {
            var appLog = _container.Resolve<IAppLog>();
            appLog.SendAppState("ResetAllStores");

            StoreFileHandler.RemoveAllLocalFiles();

            appLog.SendAppState("AfterResetAllStores");

            //reset app state
            var appStateStore = GetItemStore<AppState>(true);
            var resetCompletion = new TaskCompletionSource<bool>();
            // Load takes a plain callback and does not wait for it, so completion and any
            // exception are handed to resetCompletion explicitly. Without the catch, a failure
            // inside this async lambda would never reach the returned task.
            appStateStore.Load(async (appState) =>
            {
                try
                {
                appState.LastKnownLoginState.AuthenticationToken = "";
                appState.LastKnownLoginState.HasInitialConfig = false;
                appState.LastKnownLoginState.HasInitialGlobalConfig = false;
                appState.LastKnownLoginState.HasInitialFeedbackItems = false;
                appState.LastKnownLoginState.HasProfilePicture = false;
				appState.LastKnownLoginState.Token = new TokenInfo();
                appState.LastKnownLoginState.MustRefreshLocalizations = true;

                // The save starts before the message is sent, so listeners receive the new state
                // at once. The returned task still completes only after the write has finished.
                var saveTask = appStateStore.SaveChanges(appState);
                MessagingCenter.Send(new AppStateMessage { State = appState }, "AppState");
                await saveTask;
                resetCompletion.TrySetResult(true);
                }
                catch (System.Exception ex)
                {
                    resetCompletion.TrySetException(ex);
                }
            });

            return resetCompletion.Task;
        }

        /// <summary>
        /// Returns the cached store where the type has one, so that every reader sees what any
        /// writer saved; a fresh store from the container otherwise.
        /// </summary>
        public IStore<TEntity> GetItemStore<TEntity>(bool cached = false)
        {
            if (!cached && !_container.IsRegistered<ICachedStore<TEntity>>())
            {
                return _container.Resolve<IStore<TEntity>>();
            }
            else
            {
                return _container.Resolve<ICachedStore<TEntity>>();
            }
        }

        /// <summary>
        /// Makes the same choice as GetItemStore, but for List&lt;TEntity&gt;. When cached is true
        /// or a cached list store is registered, it returns the ICachedStore; otherwise it returns
        /// a newly resolved IStore. DeleteListStore passes false, yet still reaches the cached
        /// store whenever one is registered.
        /// </summary>
        public IStore<List<TEntity>> GetListStore<TEntity>(bool cached = false)
        {
            if (!cached && !_container.IsRegistered<ICachedStore<List<TEntity>>>())
            {
                return _container.Resolve<IStore<List<TEntity>>>();
            }
            else
            {
                return _container.Resolve<ICachedStore<List<TEntity>>>();
            }
        }
    }
}
