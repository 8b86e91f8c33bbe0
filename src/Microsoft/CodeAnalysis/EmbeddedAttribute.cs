/*
 * Empty internal sealed attribute; applying it records only its presence.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}
