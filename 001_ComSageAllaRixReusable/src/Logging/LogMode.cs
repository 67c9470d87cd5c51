/*
 * Lists four log modes: diagnostic, console, file and Firebase.
 */
namespace Com.Sage.AllaRix.Reusable.Logging
{
    public enum LogMode
    {
        DIAGNOSTIC,
        CONSOLE,
        FILE,
        FIREBASE
    }
}
