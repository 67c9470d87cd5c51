namespace Infrastructure.Shared.Enums
{
    /// <summary>
    /// The number of a member is the language code of the app's texts (StaffApp.Core's Languages:
    /// nl 0, en 1, fr 2), which LanguageModel stores as the app's language.
    /// </summary>
    public enum LanguageEnum
    {
        Dutch,
        English,
        French,
        German
    }
}
