/*
 * Declares the two attribute types that carry nullable reference type annotations in metadata when
 * the platform does not provide them. Both are internal to this assembly, with one instance
 * allowed per target.
 */
#pragma warning disable
namespace System.Runtime.CompilerServices
{
    using System;

    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// One flag per type position, in the order the positions appear in the annotated type.
        /// </summary>
        public readonly byte[] NullableFlags;

        /// <summary>
        /// A single flag applies to every position of the type.
        /// </summary>
        public NullableAttribute(byte flag)
            => NullableFlags = new byte[] { flag };

        public NullableAttribute(byte[] flags)
            => NullableFlags = flags;
    }
}

namespace System.Runtime.CompilerServices
{
    using System;


    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate,
        AllowMultiple = false,
        Inherited = false)]
    sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Default nullability for members inside the annotated scope that carry no
        /// NullableAttribute of their own.
        /// </summary>
        public readonly byte Flag;

        public NullableContextAttribute(byte flag)
            => Flag = flag;
    }
}
