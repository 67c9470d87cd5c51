using System;
using System.Collections.Generic;

namespace Infrastructure.Shared.Extensions
{
    /// <summary>
    /// A read-only lookup that never throws for a missing key: it answers with the value the
    /// fallback makes from the key.
    /// </summary>
    public class DefaultValueDictionary<TKey, TValue>
    {
        private readonly IDictionary<TKey, TValue> _values;
        private readonly Func<TKey, TValue> _defaultValueFactory;

        public DefaultValueDictionary(IDictionary<TKey, TValue> values, Func<TKey, TValue> defaultValueFactory)
        {
            _values = values ?? new Dictionary<TKey, TValue>();
            _defaultValueFactory = defaultValueFactory;
        }

        public TValue this[TKey key] => TryGetValue(key, out var value) ? value : _defaultValueFactory(key);

        public bool TryGetValue(TKey key, out TValue value)
        {
            if (key == null)
            {
                value = default(TValue);
                return false;
            }
            return _values.TryGetValue(key, out value);
        }
    }
}
