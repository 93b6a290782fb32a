/*
 * Stores a user's rejected-task list as JSON in the MvvmCross file store, in a file named from the
 * escaped user id plus task.rejected.xml, and reads it back as a list. Despite the method name, a
 * save runs synchronously on the calling thread while holding the instance lock. Each call
 * therefore attempts its write before returning, and concurrent callers wait. Exceptions from
 * reading or writing are caught, so callers see no failure.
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
    class TaskRejectedSaver
    {
        /// <summary>
        /// The pending list is set and cleared within the same locked call, so between calls it is
        /// null.
        /// </summary>
        ObservableCollection<Task> _toSave;
        /// <summary>
        /// Holds the last non-null escaped user id. The save reads it at write time rather than
        /// taking a snapshot.
        /// </summary>
        private string _userId;
        /// <summary>
        /// This field is readonly and never assigned, so the ?. log calls write nothing.
        /// </summary>
        private readonly IMvxLog _log;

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
                // DoSave re-enters the lock, which Monitor allows on the same thread, and clears
                // _toSave before writing.
                if (start)
                    DoSave();
            }
        }

        public void RequestAsyncLoad(out List<Task> toLoad, string userId)
        {
            // The empty list is returned when the file is missing or reading or parsing throws.
            toLoad = new List<Task>();
            if (userId != null)
            {
                _userId = Escape(userId);
            }

            
            try
            {
                if (!Mvx.IoCProvider.Resolve<IMvxFileStore>().
                TryReadTextFile(_userId + "task.rejected.xml", out var content))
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
            // Removes each character that Path reports as invalid in a file name, so "a/b" becomes
            // "ab".
            return Path.GetInvalidFileNameChars()
                .Aggregate(filename, (current, c) => current.Replace(c.ToString(), string.Empty));
        }

        private void DoSave()
        {
            try
            {
                ObservableCollection<Task> toSave;
                lock (this)
                {
                    toSave = _toSave;
                    _toSave = null;
                }

                // This is null when the caller passed a null list; no file is written then.
                if (toSave == null)
                    return;

                String content = Mvx.IoCProvider.Resolve<IMvxJsonConverter>().SerializeObject(toSave);
                Mvx.IoCProvider.Resolve<IMvxFileStore>().
                    WriteFile(_userId + "task.rejected.xml", content);
            }
            catch (System.Exception ex)
            {
                _log?.Error("System Error: when try to save rejected task.", ex.Message);
            }
        }
    }
}
