namespace Infrastructure.Shared.Enums
{
    public enum LanguageEnum
    {
        English,
        Dutch,
        French,
        German
    }
}
