using System;

namespace System.Runtime.CompilerServices
{
#pragma warning disable CS0436 // Type conflicts with imported type
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Event |
        AttributeTargets.Field | AttributeTargets.GenericParameter |
        AttributeTargets.Parameter | AttributeTargets.Property |
        AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single byte is wrapped in a one-element array, so readers get an array rather than a
        /// lone byte.
        /// </summary>
        public NullableAttribute(byte b)
        {
            NullableFlags = new byte[] { b };
        }

        public NullableAttribute(byte[] b)
        {
            NullableFlags = b;
        }
    }
#pragma warning restore CS0436 // Type conflicts with imported type
}
