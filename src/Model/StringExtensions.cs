using System;
using WordExpander.Model;

namespace WordExpander.Model
{
  public static class StringExtensions
  {
    /// <summary>
    /// Use the first words of a string
    /// </summary>
    /// <param name="str"></param>
    /// <param name="count">number of words</param>
    /// <returns></returns>
    public static string GetLeadingWords(this string str, int count)
    {
      string tmp = "";
      // Only space, CR and LF separate words, and runs of them count as one; tabs stay inside
      // words.
      string[] s = str.Split(new char[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    
      for (int i = 1; (i <= count) && (i <= s.Length); i++)
        tmp += s[i-1] + ' ';
      return(tmp.TrimEnd());
    }

    /// <summary>
    /// Takes the lower-cased initials of each word after placeholders are removed, e.g. "Best
    /// Regards John" gives "brj".
    /// </summary>
    public static string GetShortcut(this string str)
    {
      string withoutPlaceholders = Macros.RemovePlaceholder(str);
      string tmp = ""; 
      foreach (string st in withoutPlaceholders.Split(new char[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
      {
        tmp += st[0];
      }

      // With fewer than two initials the whole text is used, e.g. "Hello" gives "hello".
      if (tmp.Length <2) tmp = withoutPlaceholders; //if there is just one word, take it all 
      return tmp.ToLower();
    }
  }
}
