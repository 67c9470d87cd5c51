/*
 * Log levels as spaced integers, from NOTHING at 0 to ANYTHING at 999.
 */
namespace Com.Sage.AllaRix.Reusable.Logging
{
    public enum LogLevel
    {
        NOTHING = 0,
        ERROR = 100,
        WARNING = 200,
        INFO = 300,
        DEBUG = 500,
        ANYTHING = 999
    }
}
