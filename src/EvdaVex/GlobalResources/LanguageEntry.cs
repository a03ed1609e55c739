namespace EvdaVex.GlobalResources
{
    /// <summary>
    /// Eine wählbare Sprache der Oberfläche.
    /// </summary>
    public class LanguageEntry
    {
        public LanguageEntry(string shortName, string name)
        {
            ShortName = shortName;
            Name = name;
        }

        /// <summary>
        /// Two-letter culture name, e.g. "de".
        /// </summary>
        public string ShortName { get; }

        /// <summary>
        /// Display name of the language.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The picker shows an entry by this text.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
