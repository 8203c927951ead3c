namespace GalveRixLib
{
    /// <summary>
    /// Lenient parsing of settings and stored texts.
    /// </summary>
    public static class Parse
    {
        public static bool Bool(string s)
        {
            s = (s ?? "").Trim().ToLower();
            return s == "true" || s == "1";
        }

        public static int Int(string s)
        {
            int.TryParse((s ?? "").Trim(), out int i);
            return i;
        }
    }
}
