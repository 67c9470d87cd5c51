/*
 * Exposes a read-only DefaultValueDictionary of localized strings keyed by string.
 */
using Infrastructure.Shared.Extensions;

namespace StaffApp.Core.Helpers
{
    public interface IHasLocalizations
    {
        DefaultValueDictionary<string, string> Localizations { get; }
    }
}
