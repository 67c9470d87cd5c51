/*
 * Maps contract global configuration entries to store entries by copying Name, Controller and
 * Value, lazily and in order; a null input yields nothing. The class shares its name with both
 * entry types, so those types must be written with their Store and Contract qualifiers.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Mappers
{
    public static class GlobalConfiguration
    {
        public static IEnumerable<Store.GlobalConfiguration> MapToStore(
            this IEnumerable<Contract.GlobalConfiguration> configurations)
        {
            if (configurations == null)
            {
                yield break;
            }

            foreach (var configuration in configurations)
            {
                yield return new Store.GlobalConfiguration
                {
                    Name = configuration.Name,
                    Controller = configuration.Controller,
                    Value = configuration.Value
                };
            }
        }
    }
}
