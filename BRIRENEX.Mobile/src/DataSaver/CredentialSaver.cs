/*
 * Persists one UserCredential as JSON text in the MvvmCross file store under a fixed file name,
 * and reads it back. RequestAsyncSave stores the newest value in _toSave. It starts a background
 * DoSave only when no write is already pending. DoSave takes and clears _toSave under the same
 * lock, so rapid saves collapse into one write of the newest credential. RequestAsyncLoad reads
 * the file synchronously and falls back to an empty UserCredential.
 */
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Plugin.File;
using BRIRENEX.Mobile.Core.Models;
using MvvmCross.Logging;

namespace BRIRENEX.Mobile.DataSaver
{
    internal class CredentialSaver
    {
        /// <summary>
        /// Latest credential waiting to be written; null means no background write is pending.
        /// </summary>
        private UserCredential _toSave;
        readonly IMvxLog _log;
        public void RequestAsyncSave(UserCredential toSave)
        {
            lock (this)
            {
                // Example: save A starts a task, and a save of B before that task runs only
                // replaces A, so the task writes B once.
                bool doSave = _toSave == null;
                _toSave = toSave;

                if (doSave)
                {
                    Task.Run(DoSave);
                }
            }
        }

         public void RequestAsyncLoad(out UserCredential toLoad)
        {
            // Assigned first so that a missing file, empty text or a caught failure still yields a
            // fresh, empty credential.
            toLoad = new UserCredential();

            try
            {
                var storeFile = "user.credential.xml";
                var fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
                var jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();

                if (!fileStore.TryReadTextFile(storeFile, out var serializeData))
                {
                    return;
                }

                if (string.IsNullOrEmpty(serializeData))
                {
                    return;
                }

                toLoad = jsonConverter.DeserializeObject<UserCredential>(serializeData);

            }
            catch (Exception ex)
            {
				_log?.Error("System Error: when try to save rejected task.", ex.Message);
            }
        }

        void DoSave()
        {
            try
            {
                UserCredential toSerialize;
                lock (this)
                {
                    toSerialize = _toSave;
                    _toSave = null;
                }

                if (toSerialize == null)
                {
                    return;
                }

                var saveFileName = "user.credential.xml";
                var jsonFile = Mvx.IoCProvider.Resolve<IMvxFileStore>();
                var jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();
                var serializeData = jsonConverter.SerializeObject(toSerialize);
                jsonFile.WriteFile(saveFileName, serializeData);
            }
            catch (Exception ex)
            {
                _log?.Error("System Error: when try to save rejected task.", ex.Message);
            }
        }
    }
}
