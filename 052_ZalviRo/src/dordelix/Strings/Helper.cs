using System;
using System.Text;


namespace ZalviRo.dordelix.Strings
{
   public static class Helper
   {
      /// <summary>
      /// Returns an empty string if s is null, else the string
      /// </summary>
      /// <param name="s">string to test for null</param>
      /// <returns>empty string if null else the given string</returns>
      public static string EmptyIfNull (string s)
      {
         if(null == s)
            return string.Empty;
         return s;
      }
      /// <summary>
      /// Get an empty string if object is null or db null too is required
      /// </summary>
      /// <param name="obj">object to test for null/db null</param>
      /// <param name="checkDbNullToo">should we check db null</param>
      /// <returns>an empty string if null/db null, else the string representation of the object</returns>
      public static string EmptyIfNull(object obj, bool checkDbNullToo=false)
      {
         if (null == obj)
            return string.Empty;
         // DBNull.ToString returns an empty string, so the result is the same either way. The flag
         // only skips the ToString call.
         if (checkDbNullToo && obj is System.DBNull)
            return string.Empty;

         return obj.ToString();
      }
      /// <summary>
      /// Returns true when the given string is null or emty
      /// </summary>
      /// <param name="s">string to test</param>
      /// <returns>true if null or empty</returns>
      public static bool IsNullOrEmpty(string s)
      {
         if (null == s)
            return true;
         if (string.Empty == s)
            return true;
         return false;
      }

      #region Like
      /// <summary>
      /// VB Like function
      /// </summary>
      /// <param name="Chn">The string to tested</param>
      /// <param name="Mask">The pattern string tested agaisnt the Chn</param>
      /// <param name="Star">The 'star' char</param>
      /// <param name="QuestionMark">The 'QuestionMask' char</param>
      /// <returns></returns>
      public static bool Like(string Chn, string Mask, char Star, char QuestionMark)
      {
         bool bLike = true;
         int i = 0, j = 0;
         while (bLike && i < Chn.Length && j < Mask.Length)
         {
            char mask_j = Mask[j];
            if (mask_j == QuestionMark)
            {
               i++;
               j++;
            }
            else if (mask_j == Star)
            {
               bLike = false;
               j++;
               while (j < Mask.Length && Mask[j] == Star) j++;
               if (j == Mask.Length) bLike = true;
               else while (!bLike && i < Chn.Length)
                  {
                     // Tries every suffix of the rest of Chn against the rest of the mask. That is
                     // one level of backtracking for each star, so it can get slow on long inputs.
                     bLike |= Like(Chn.Substring(i), Mask.Substring(j), Star, QuestionMark);
                     if (!bLike) i++;
                  }
               // Forces the loop to end, since the recursive call has already decided the match.
               i = Chn.Length; j = Mask.Length;
            }
            else if (Chn[i] != Mask[j])
               bLike = false;
            else
            { i++; j++; }
         }
         // The "else" pairs with the inner if, so "leftover text fails" applies only when the
         // whole mask was used. Leftover mask passes only if it is all stars.
         if (bLike)
            if (j != Mask.Length)
               while (bLike && j < Mask.Length)
                  if (Mask[j] != Star)
                     bLike = false;
                  else
                     j++;
            else if (i < Chn.Length)
               bLike = false;
         return bLike;
      }
      public static bool Like(string Chn, string Mask)
      {
         return Like(Chn, Mask, '*', '?');
      }

      #endregion
      public static string SmartSubString(string s, int startIndex, int length)
      {
         int ml = s.Length;
         // Any start past the end gives an empty string. A negative length gives ln < 0 and also
         // an empty string.
         if (startIndex > ml)
            return string.Empty;

         int ln = ml - startIndex;
         if (ln > length)
            ln = length;

         if (ln < 0)
            return string.Empty;

         // A negative startIndex is not caught and makes Substring throw.
         string sRet = s.Substring(startIndex, ln);
         return sRet;
      }
      public static string SmartSubString(string s, int startIndex)
      {
         return SmartSubString(s, startIndex, int.MaxValue);
      }

      public static string UTF8BytesToString(byte[] utf8bytes)
      {
         // Converting to UTF-16 bytes first gives the same text as Encoding.UTF8.GetString.
         // Invalid bytes become replacement characters.
         byte[] buffer = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, utf8bytes);
         string msg = Encoding.Unicode.GetString(buffer);
         return msg;
      }
   }
}
