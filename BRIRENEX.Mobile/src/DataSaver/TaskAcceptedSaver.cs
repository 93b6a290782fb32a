/*
 * Persists a user's accepted-task list as JSON in the MvvmCross file store, in a file named from
 * the escaped user id followed by task.accepted.xml. Saves run on a background task and are
 * coalesced through a pending list guarded by a lock on the instance. Loads read synchronously on
 * the caller's thread. The last non-null user id passed to either call is remembered for later
 * calls that pass null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Plugin.File;
using BRIRENEX.Mobile.Core.Models;

namespace BRIRENEX.Mobile.DataSaver
{
    class TaskAcceptedSaver
    {
        /// <summary>
        /// Holds the pending list; null means no save is queued, or the running save has already
        /// taken it.
        /// </summary>
        ObservableCollection<Task> _toSave;
        /// <summary>
        /// Holds the user id captured with the pending list, so a later load that changes _userId
        /// does not redirect a queued save.
        /// </summary>
        private string _toSaveUserId;
        private string _userId;
        /// <summary>
        /// This field is readonly and not assigned here, so it stays null and the ?. log calls
        /// write nothing.
        /// </summary>
        private readonly IMvxLog _log;

        /// <summary>
        /// Coalesces saves: only the request that finds no pending list starts a background save;
        /// later requests just replace the pending list and its user id, so the last list given
        /// wins and goes to the file of the user it was given for.
        /// </summary>
        public void RequestAsyncSave(ObservableCollection<Task> toSave, string userId)
        {
            if (userId != null)
            {
                _userId = Escape(userId);
            }
            lock (this)
            {
                var start = (_toSave == null);
                _toSave = toSave;
                _toSaveUserId = _userId;
                if (start)
                    System.Threading.Tasks.Task.Run(() => DoSave());
            }
        }

        public void RequestAsyncLoad(out List<Task> toLoad, string userId)
        {
            // The empty list stays the result when the file is missing or reading or parsing
            // throws.
            toLoad = new List<Task>();
            if (userId != null)
            {
                _userId = Escape(userId);
            }

            
            try
            {
                if (!Mvx.IoCProvider.Resolve<IMvxFileStore>().
                TryReadTextFile(_userId + "task.accepted.xml", out var content))
                    return;

                toLoad = Mvx.IoCProvider.Resolve<IMvxJsonConverter>().DeserializeObject<List<Task>>(content);
            }
            catch (System.Exception ex)
            {
                _log?.Error("System Error: when try to save rejected task.", ex.Message);
            }
            
        }

        private string Escape(string filename)
        {
            // Strips every character that Path reports as invalid in a file name; for example
            // "a/b" becomes "ab".
            return Path.GetInvalidFileNameChars()
                .Aggregate(filename, (current, c) => current.Replace(c.ToString(), string.Empty));
        }

        private void DoSave()
        {
            try
            {
                ObservableCollection<Task> toSave;
                string userId;
                // Taking and clearing the pending list under the lock lets the next request start
                // a fresh background save instead of being lost.
                lock (this)
                {
                    toSave = _toSave;                    
                    userId = _toSaveUserId;
                    _toSave = null;
                }

                // This is null only if a caller queued a null list; nothing is written then.
                if (toSave == null)
                    return;

                // The file holds JSON despite its .xml name, which matches what the load parses.
                String content = Mvx.IoCProvider.Resolve<IMvxJsonConverter>().SerializeObject(toSave);
                Mvx.IoCProvider.Resolve<IMvxFileStore>().
                    WriteFile(userId + "task.accepted.xml", content);
            }
            catch (System.Exception ex)
            {
                _log?.Error("System Error: when try to save rejected task.", ex.Message);
            }
        }
    }
}
