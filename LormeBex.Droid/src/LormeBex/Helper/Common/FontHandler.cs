namespace LormeBex.Helper.Common
{
    /// <summary>
    /// Names the app's Expressway font files, kept in the platform's assets under "Fonts".
    /// </summary>
    public static class FontHandler
    {
        /// <summary>
        /// The font file of this weight, e.g. "Expressway-Regular.ttf".
        /// </summary>
        public static string GetSelectedFont(FontWeight fontWeight)
        {
            return "Expressway-" + fontWeight + ".ttf";
        }

        /// <summary>
        /// What the platform's font settings take: on Android the asset path of the file, on iOS
        /// the font's name.
        /// </summary>
        public static string GetCustomFontName(FontWeight fontWeight, FontPlatform fontPlatform)
        {
            if (fontPlatform == FontPlatform.Android)
            {
                return "Fonts/" + GetSelectedFont(fontWeight);
            }
            return "Expressway-" + fontWeight;
        }
    }
}
