/*
 * Saves and loads one Eproc per user as JSON text in the MvvmCross file store. The file is named
 * by the escaped user id followed by eprocdata.xml. The id passed to either call is remembered in
 * _userId and reused when a later call passes null. RequestAsyncSave calls DoSave on the caller's
 * thread inside the lock, so the write finishes before it returns. Because the lock is re-entrant,
 * DoSave's own lock on the same object succeeds.
 */
using System;
using System.IO;
using System.Linq;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Logging;
using MvvmCross.Plugin.File;
using BRIRENEX.Mobile.Models;

namespace BRIRENEX.Mobile.DataSaver
{
    internal class EprocDataSaver
    {
        private Eproc _toSave;
        private string _userId;
        readonly IMvxLog _log;
        public void RequestAsyncSave(Eproc toSave, string userId)
        {
			// A null id keeps the previous _userId; if none was ever set, interpolation gives an
			// empty prefix and the file is just eprocdata.xml.
			if (userId != null)
			{
                _userId = Escape(userId);
			}
            lock (this)
            {
                bool doSave = _toSave == null;
                _toSave = toSave;

                if (doSave)
                {
                    DoSave();
                }
            }
        }

        public void RequestAsyncLoad(out Eproc toLoad, string userId)
        {
            toLoad = new Eproc();
			if (userId != null)
			{
                _userId = Escape(userId);
			}

            try
            {
                var storeFile = $"{_userId}{"eprocdata.xml"}";
                var fileStore = Mvx.IoCProvider.Resolve<IMvxFileStore>();
                var jsonConverter = Mvx.IoCProvider.Resolve<IMvxJsonConverter>();

                if (!fileStore.TryReadTextFile(storeFile, out var serializeData))
                {
                    return;
                }

                // There is no empty-text check here, unlike the credential load; whatever text was
                // read goes straight to the deserializer.
                toLoad = jsonConverter.DeserializeObject<Eproc>(serializeData);
            }
            catch (Exception ex)
            {
                _log?.Error("System Error: when try to save rejected task.", ex.Message);
            }
        }

        string Escape(string filename)
        {
            // Removes each character the platform forbids in file names in turn, e.g. "ab/c"
            // becomes "abc", giving the file abceprocdata.xml.
            return System.IO.Path.GetInvalidFileNameChars()
                      .Aggregate(filename, (current, c) => current.Replace(c.ToString(), string.Empty));
        }

        void DoSave()
        {
            try
            {
                Eproc toSerialize;
                lock (this)
                {
                    toSerialize = _toSave;
                    _toSave = null;
                }

                if (toSerialize == null)
                {
                    return;
                }

                var saveFileName = $"{_userId}{"eprocdata.xml"}";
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
