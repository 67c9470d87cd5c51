using System;
using System.Linq;

namespace Infrastructure.Shared.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// A type name as written in C#, e.g. "List&lt;Planning&gt;" rather than "List`1".
        /// </summary>
        public static string GetReadableTypeName(this Type type)
        {
            if (!type.IsGenericType)
            {
                return type.Name;
            }
            var name = type.Name.Substring(0, type.Name.IndexOf('`'));
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(GetReadableTypeName)) + ">";
        }
    }
}
