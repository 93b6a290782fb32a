// Stand-in for the java.lang bindings of Xamarin.Android (Java.Lang): Object, exceptions, String.Format, ICharSequence.
using System;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>Base of every bound Java type. There is no Java VM: the handle is always zero.</summary>
    public class Object : IDisposable, IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }

        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public interface ICharSequence
    {
        int Length();
        char CharAt(int index);
        string ToString();
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }

        public void PrintStackTrace()
        {
            Android.Util.Log.Error("System.err", ToString());
        }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class Error : Throwable
    {
        public Error() { }
        public Error(string message) : base(message) { }
    }

    public class OutOfMemoryError : Error
    {
        public OutOfMemoryError() { }
        public OutOfMemoryError(string message) : base(message) { }
    }

    /// <summary>java.lang.String; only the static helpers that the app calls.</summary>
    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;
        public String(string value) { _value = value ?? string.Empty; }
        public int Length() => _value.Length;
        public char CharAt(int index) => _value[index];
        public override string ToString() => _value;

        /// <summary>java.lang.String.format: Java conversions (%s, %d, %1$s, %%) applied to the arguments.</summary>
        public static string Format(string format, params object[] args)
        {
            return Android.Emulation.JavaFormat.Format(format, args);
        }
    }

    /// <summary>Wraps a .NET value where a Java object is expected (e.g. adapter items).</summary>
    public sealed class JavaObjectWrapper : Object
    {
        public JavaObjectWrapper(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() => Value?.ToString() ?? string.Empty;
    }
}
