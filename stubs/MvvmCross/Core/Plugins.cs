// Stand-in for MvvmCross's File, Messenger and WebBrowser plugins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MvvmCross.Base;

namespace MvvmCross.Plugin.File
{
    /// <summary>
    /// Files are plain text under a base folder that is created up front. Reading a missing file
    /// gives false with null contents, and a write creates any missing folders. The messenger keeps
    /// each subscription alive until its token is disposed, unlike MvvmCross, which by default
    /// holds subscribers weakly. Publish snapshots the matching subscriptions under the lock,
    /// including those made for a base message type, and calls them outside it, so a handler may
    /// subscribe or unsubscribe without deadlocking.
    /// </summary>
    public interface IMvxFileStore
    {
        bool TryReadTextFile(string path, out string contents);
        void WriteFile(string path, string contents);
        bool Exists(string path);
        bool TryDeleteFile(string path);
    }

    /// <summary>Files live under one base folder (the app's data folder).</summary>
    public class MvxFileStore : IMvxFileStore
    {
        private readonly string _basePath;

        public MvxFileStore(string basePath)
        {
            _basePath = basePath;
            Directory.CreateDirectory(basePath);
        }

        private string FullPath(string path) => Path.Combine(_basePath, path);

        public bool TryReadTextFile(string path, out string contents)
        {
            var fullPath = FullPath(path);
            contents = System.IO.File.Exists(fullPath) ? System.IO.File.ReadAllText(fullPath) : null;
            return contents != null;
        }

        public void WriteFile(string path, string contents)
        {
            var fullPath = FullPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            System.IO.File.WriteAllText(fullPath, contents);
        }

        public bool Exists(string path) => System.IO.File.Exists(FullPath(path));

        public bool TryDeleteFile(string path)
        {
            if (!Exists(path)) return false;
            System.IO.File.Delete(FullPath(path));
            return true;
        }
    }
}

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _unsubscribe;

        internal MvxSubscriptionToken(Action unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose() => _unsubscribe();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    public class MvxMessengerHub : MvxMainThreadDispatchingObject, IMvxMessenger
    {
        private readonly List<(Type Type, Action<MvxMessage> Action)> _subscriptions = new List<(Type, Action<MvxMessage>)>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage =>
            Add(typeof(TMessage), message => deliveryAction((TMessage)message));

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage =>
            Add(typeof(TMessage), message => InvokeOnMainThread(() => deliveryAction((TMessage)message)));

        public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage => token?.Dispose();

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<MvxMessage>> actions;
            lock (_subscriptions)
                actions = _subscriptions.Where(s => s.Type.IsInstanceOfType(message)).Select(s => s.Action).ToList();
            foreach (var action in actions)
                action(message);
        }

        private MvxSubscriptionToken Add(Type type, Action<MvxMessage> action)
        {
            var subscription = (type, action);
            lock (_subscriptions) _subscriptions.Add(subscription);
            return new MvxSubscriptionToken(() => { lock (_subscriptions) _subscriptions.Remove(subscription); });
        }
    }
}

namespace MvvmCross.Plugin.WebBrowser
{
    public interface IMvxWebBrowserTask
    {
        void ShowWebPage(string url);
    }
}
