/*
 * Integer codes for Dutch (0), English (1) and French (2).
 */
namespace StaffApp.Core.Store
{
    public static class Languages
    {
        public const int nl = 0;

        public const int en = 1;

        public const int fr = 2;
    }
}
