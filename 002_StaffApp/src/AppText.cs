namespace StaffApp
{
    /// <summary>
    /// Text ids for Language.GetTextById and messages.
    /// </summary>
    public static class AppText
    {
        public enum Texts
        {
            OK = 24,
            Error = 25,
            ConnectionError = 31,
            TemporaryNoConnectionServer = 32,
            ThisFunctionalityNeedsHigherVersion = 74,
            PositionNotFound = 444
        }
    }
}
