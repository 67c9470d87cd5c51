/*
 * Exposes a read-only Type that an implementer reports as its view type.
 */
using System;

namespace StaffApp.Core.Helpers
{
    public interface ICanDefineViewType
    {
        Type ViewType { get; }
    }
}
