namespace I2.Loc
{
    /// <summary>
    /// The script access to the terms, as I2 Localization generates it: Get(term), and a property
    /// for each term the scripts read by name, in a class per category.
    /// </summary>
    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            return LocalizationManager.GetTranslation(Term);
        }

        public static class Lobby
        {
            public static string option_sound_music { get { return Get("Lobby/option_sound_music"); } }
            public static string option_sound_sfx { get { return Get("Lobby/option_sound_sfx"); } }
        }
    }
}
