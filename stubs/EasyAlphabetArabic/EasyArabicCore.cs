// Stand-in for Easy Alphabet Arabic's EasyArabicCore (EasyAlphabetArabic): the right-to-left shaping helper. No
// shaping is done here: text is returned as it was given.
namespace EasyAlphabetArabic
{
    public static class EasyArabicCore
    {
        /// <summary>Text prepared for a TextMesh Pro label (unchanged here).</summary>
        public static string CorrectTextMeshPro(string text, int numberFormat = 0, bool applyForceLTR = false)
        {
            return text;
        }

        /// <summary>Text prepared for a plain label (unchanged here).</summary>
        public static string CorrectString(string text, int numberFormat = 0)
        {
            return text;
        }
    }
}
