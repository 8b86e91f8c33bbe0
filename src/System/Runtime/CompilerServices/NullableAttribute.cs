/*
 * Attribute carrying an array of nullable flag bytes, usable once per target of the listed kinds
 * and not inherited. The byte constructor wraps its value in a one-element array, while the array
 * constructor stores the given reference as is.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte d)
        {
            NullableFlags = new byte[]
            {
                d
            };
        }

        public NullableAttribute(byte[] d)
        {
            NullableFlags = d;
        }
    }
}
