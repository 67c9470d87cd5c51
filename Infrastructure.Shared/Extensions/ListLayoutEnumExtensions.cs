using Infrastructure.Shared.Enums;

namespace Infrastructure.Shared.Extensions
{
    public static class ListLayoutEnumExtensions
    {
        /// <summary>
        /// The next list layout in the cycle Detailed, Medium, Compact (grouping by date counts as
        /// Detailed).
        /// </summary>
        public static ListLayoutEnum Toggle(this ListLayoutEnum layout)
        {
            switch (layout)
            {
                case ListLayoutEnum.Compact:
                    return ListLayoutEnum.Detailed;
                case ListLayoutEnum.Medium:
                    return ListLayoutEnum.Compact;
                default:
                    return ListLayoutEnum.Medium;
            }
        }

        /// <summary>
        /// The toolbar image that shows the current layout.
        /// </summary>
        public static string ToIcon(this ListLayoutEnum layout)
        {
            return "list_" + layout.ToString().ToLowerInvariant() + ".png";
        }
    }
}
