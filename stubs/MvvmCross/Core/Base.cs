// Stand-in for MvvmCross's base types: exceptions, logging, main-thread dispatch, singletons, JSON.
using System;
using MvvmCross.IoC;
using Newtonsoft.Json;

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException() { }
        public MvxException(string message) : base(message) { }
        public MvxException(string message, params object[] args) : base(args.Length == 0 ? message : string.Format(message, args)) { }
        public MvxException(Exception innerException, string message, params object[] args)
            : base(args.Length == 0 ? message : string.Format(message, args), innerException) { }
    }
}

namespace MvvmCross.Logging
{
    public enum MvxLogLevel { Trace, Debug, Info, Warn, Error, Fatal }

    public interface IMvxLog
    {
        void Log(MvxLogLevel level, string format, params object[] args);
        void Error(string format, params object[] args) => Log(MvxLogLevel.Error, format, args);
    }
}

namespace MvvmCross.Base
{
    /// <summary>Runs actions on the UI thread; the platform setup registers one.</summary>
    public interface IMvxMainThreadDispatcher
    {
        bool IsOnMainThread { get; }
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);
    }

    public abstract class MvxMainThreadDispatchingObject
    {
        /// <summary>Posts to the main thread when a dispatcher is registered and this is another thread.</summary>
        protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
        {
            if (Mvx.IoCProvider.TryResolve<IMvxMainThreadDispatcher>(out var dispatcher) && !dispatcher.IsOnMainThread)
                dispatcher.RequestMainThreadAction(action, maskExceptions);
            else
                action();
        }
    }

    public abstract class MvxSingleton<TInterface> where TInterface : class
    {
        public static TInterface Instance { get; private set; }

        /// <summary>
        /// Each new instance silently replaces Instance in this stub, while MvvmCross throws an
        /// MvxException when a second MvxSingleton is created.
        /// </summary>
        protected MvxSingleton()
        {
            Instance = this as TInterface;
        }
    }

    public interface IMvxTextSerializer
    {
        T DeserializeObject<T>(string inputText);
        string SerializeObject(object toSerialise);
        object DeserializeObject(Type type, string inputText);
    }

    public interface IMvxJsonConverter : IMvxTextSerializer
    {
    }
}

namespace MvvmCross.Plugin.Json
{
    using MvvmCross.Base;

    public class MvxJsonConverter : IMvxJsonConverter
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        public T DeserializeObject<T>(string inputText) => JsonConvert.DeserializeObject<T>(inputText, Settings);

        public string SerializeObject(object toSerialise) => JsonConvert.SerializeObject(toSerialise, Formatting.None, Settings);

        public object DeserializeObject(Type type, string inputText) => JsonConvert.DeserializeObject(inputText, type, Settings);
    }
}
