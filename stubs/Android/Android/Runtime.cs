// Stand-in for Android.Runtime of Xamarin.Android: handle ownership, [Register], [GeneratedEnum], IJavaObject.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    /// <summary>The Java name of a bound or exported type; the layout inflater also resolves views by it.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; set; }
        public string Connector { get; set; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
