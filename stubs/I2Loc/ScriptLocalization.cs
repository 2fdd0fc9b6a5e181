// Stand-in for I2 Localization (I2.Loc): the scripts' shortcut to the terms.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        /// <summary>The term's translation in the current language, without parameters; null when unknown.</summary>
        public static string Get(string term)
        {
            return LocalizationManager.GetTermTranslation(term);
        }
    }
}
