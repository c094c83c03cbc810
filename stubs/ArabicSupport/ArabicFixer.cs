// Stand-in for ArabicSupport.ArabicFixer: puts runs of Arabic text (with the spaces between their words)
// into display order by reversing them; other text is left as it is. No glyph shaping.
using System;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string str) { return Fix(str, true, false); }

        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            if (string.IsNullOrEmpty(str)) return str;
            var sb = new StringBuilder(str.Length);
            int i = 0;
            while (i < str.Length)
            {
                if (!IsArabic(str[i])) { sb.Append(Digit(str[i], useHinduNumbers)); i++; continue; }
                int j = i;
                while (j < str.Length)
                {
                    if (IsArabic(str[j])) { j++; continue; }
                    int k = j;
                    while (k < str.Length && str[k] == ' ') k++;
                    if (k > j && k < str.Length && IsArabic(str[k])) j = k; else break;
                }
                // Reverse by clusters so each mark stays after the letter it sits on.
                for (int end = j; end > i; )
                {
                    int start = end - 1;
                    while (start > i && IsTashkeel(str[start])) start--;
                    for (int n = start; n < end; n++)
                        if (showTashkeel || !IsTashkeel(str[n])) sb.Append(str[n]);
                    end = start;
                }
                i = j;
            }
            return sb.ToString();
        }

        static bool IsArabic(char c)
        {
            return (c >= '\u0600' && c <= '\u06FF') || (c >= '\u0750' && c <= '\u077F') || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
        }

        static bool IsTashkeel(char c) { return (c >= '\u064B' && c <= '\u065F') || c == '\u0670'; }

        static char Digit(char c, bool hindu) { return hindu && c >= '0' && c <= '9' ? (char)('\u0660' + (c - '0')) : c; }
    }
}
