/*
 * Checks player-entered words against a profanity list and masks any match. The list is one
 * built-in entry plus one word per line from a file under persistentDataPath. Every check, add and
 * remove rebuilds the list by reading that file again, and add and remove rewrite the whole file.
 * Words that are not profane but are Arabic are passed through ArabicFixer before being returned.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ArabicSupport;

using UnityEngine;

public class TTProfanityFilter : MonoBehaviour
{
    /// <summary>
    /// Profanity is checked first, so a profane Arabic word is masked and never passed to
    /// ArabicFixer.
    /// </summary>
    public static String GetCensoredWord(String word){
        if(IsWordProfane(word)){
            word = CensorWord(word);
        } else if (UIUtils.IsStringArabic(word)) {
            Logger.Info("Arabic word found " + word, "cyan");
            word = ArabicFixer.Fix(word);
            Logger.Info("Arabic word fixed " + word, "cyan");
        }
        return word;
    }

    /// <summary>
    /// Keeps the first character and replaces each remaining one with '*', so "apple" becomes
    /// "a****". The word must be non-empty, because the first character is read directly.
    /// </summary>
    private static String CensorWord(String original){
        char[] letters = original.ToCharArray();
        string newWord = letters[0].ToString();

        for(int i = 1; i < letters.Length; i++){
            newWord += "*";
        }
        return newWord;
    }

    /// <summary>
    /// Only an exact whole-word match counts, ignoring case; words that merely contain a listed
    /// word are not flagged.
    /// </summary>
    public static bool IsWordProfane(String word){
        bool retVal = false;
        List<string> profaneWords = GetLocalListOfProfaneWords();

        if (profaneWords.Contains(word.ToLower()))
        {
            retVal = true;
        }

        return retVal;

    }

    /// <summary>
    /// The word is saved as given and lowercased when the list is read back. The return value is
    /// the masked form of the added word.
    /// </summary>
    public static String AddWordToProfaneDictionary(String word){
        List<string> profaneWords = GetLocalListOfProfaneWords();

        if (!profaneWords.Contains(word))
        {
            profaneWords.Add (word);
        }

        // Write over the old file
        string path = Path.Combine(Application.persistentDataPath, "eyeswideshut");

        FileInfo existing = new FileInfo(path);
        if (existing.Exists)
            existing.Delete();

        StreamWriter writer = new StreamWriter(path);

        foreach (String s in profaneWords)
        {
            writer.WriteLine (s);
        }
        writer.Close();
        writer.Dispose();

        return CensorWord(word);
    }

    /// <summary>
    /// The built-in entry is added again on every read, so removing it has no effect on later
    /// checks.
    /// </summary>
    public static void RemoveWordFromProfaneDictionary(String word)
    {
        List<string> profaneWords = GetLocalListOfProfaneWords();

        if (profaneWords.Contains(word.ToLower()))
        {
            profaneWords.Remove(word.ToLower());
        }

        // Write over the old file
        string path = Path.Combine(Application.persistentDataPath, "eyeswideshut");

        FileInfo existing = new FileInfo(path);
        if (existing.Exists)
            existing.Delete();

        StreamWriter writer = new StreamWriter(path);

        foreach (String s in profaneWords)
        {
            writer.WriteLine (s);
        }
        writer.Close();
        writer.Dispose();

    }

    /// <summary>
    /// Reads the list fresh from disk on every call. Empty lines are skipped, and each word is
    /// lowercased so that the lowercased lookups in the other methods can match it.
    /// </summary>
    private static List<String> GetLocalListOfProfaneWords()
    {

        List<String> foundWords = new List<string>();

        foundWords.Add ("fucker");
        string path = Path.Combine(Application.persistentDataPath, "eyeswideshut");

        FileInfo existing = new FileInfo(path);

        if (existing.Exists) {
            StreamReader reader = existing.OpenText();
            string word;

            while ((word = reader.ReadLine()) != null)
            {
                if (!foundWords.Contains(word) && word.Length > 0)
                {
                    foundWords.Add(word.ToLower());
                }
            }
            reader.Close();
            reader.Dispose();
        }

        return foundWords;
    }

}
