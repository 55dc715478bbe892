/*
 * Splits a login name into a 12-digit ID, a number of 1 to 12 digits and a suffix of 1 to 4
 * digits, checks each part against its own pattern, and joins the parts back into
 * "ID#number#suffix@t-online.de". ParseTOUser fills a TOnlineUser from a string, IsValidTOUser
 * checks one, and CreateTOUsername builds the string only for a user that passes that check. A
 * created name parses again in either mode of ParseTOUser.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Fendavel.MSystemHlp
{
  public static class
    TOAccessDataHelper
  {
    /// <summary>
    /// Result of IsValidTOUser: BadParameter for a null user, otherwise the first part that fails,
    /// checked in the order ID, number, suffix.
    /// </summary>
    public enum TOnlineUserValidation
    {
      Success = 0x0,
      BadID = 0x1,
      BadTOnlineNr = 0x2,
      BadSuffix = 0x3,
      BadParameter = 0x4
    }

    public class TOnlineUser
    {
      public string ID;
      public string TOnlNr;
      public string Suffix;
    }

    public static bool
      ParseTOUser(bool bIsPPPoE,
                  string strUser,
                  out TOnlineUser TOUser)
    {
      bool rc = false;
      TOUser = null;
      if (!String.IsNullOrEmpty(strUser))
      {
        // Lowercasing matters only for the domain part, so "@T-Online.DE" is also accepted in
        // PPPoE mode.
        string strRegexInput = strUser.ToLowerInvariant();
        //-------------------------------------------------------
        // Falls der User mit Suffix auf @t-online.de endet.
        //-------------------------------------------------------
        string strRegex;
        if (bIsPPPoE)
        {
          // The first alternative needs a # before the suffix and lets the number have 1 to 12
          // digits. The second allows both # to be absent but fixes the number at 12 digits so
          // that a bare digit run splits in one way only: 28 digits with no # split into 12, 12
          // and 4.
          string strRegex1 =
          @"^(?<ID>\d{12})#?(?<TOnlineNr>\d{1,12})#(?<Suffix>\d{1,4})@t-online\.de$";
          string strRegex2 =
          @"^(?<ID>\d{12})#?(?<TOnlineNr>\d{12})#?(?<Suffix>\d{1,4})@t-online\.de$";
          strRegex = @"(?:" + strRegex1 + @")|(?:" + strRegex2 + @")";
        }
        else
        {
          // Without PPPoE only the start is anchored, so no domain is required and any text after
          // the suffix is ignored.
          string strRegex1 =
          @"^(?<ID>\d{12})#?(?<TOnlineNr>\d{1,12})#(?<Suffix>\d{1,4})";
          string strRegex2 =
          @"^(?<ID>\d{12})#?(?<TOnlineNr>\d{12})#?(?<Suffix>\d{1,4})";
          strRegex = @"(?:" + strRegex1 + @")|(?:" + strRegex2 + @")";
        }
        try 
        {
          Match match = Regex.Match(
                                    strRegexInput, 
                                    strRegex, 
                                    RegexOptions.Singleline);
          if (match.Success)
          {
            rc = true;
            TOUser = new TOnlineUser();
            TOUser.ID = match.Groups["ID"].Value;
            TOUser.TOnlNr = match.Groups["TOnlineNr"].Value;
            // The suffix is left-padded with zeros to four digits, so "1" becomes "0001"; the ID
            // and number keep the matched text.
            TOUser.Suffix = match.Groups["Suffix"].Value.PadLeft(4, '0');
          }
        }
        catch (Exception ex)
        {
          TOAccessDataHelper.Debugout("IsTORasUser; Exception: " + ex.Message.ToString());
        }
      }
      return rc;
    }

    public static TOnlineUserValidation IsValidTOUser(TOnlineUser TOUser)
    {
      TOnlineUserValidation rc = TOnlineUserValidation.Success;
      if (null == TOUser)
      {
        rc = TOnlineUserValidation.BadParameter;
      }
      else
      {
        //---------------------------------------------------
        // Check ID
        //---------------------------------------------------
        string strIDRegex = @"^\s*(?<ID>\d{12})\s*$";
        try 
        {
          // The patterns allow whitespace around each part, which is why CreateTOUsername trims
          // before joining.
          if ((null == TOUser.ID) || (!Regex.IsMatch(TOUser.ID, strIDRegex, RegexOptions.Singleline)))
          {
            rc = TOnlineUserValidation.BadID;
            return rc;
          }
        }
        catch (Exception ex)
        {
          TOAccessDataHelper.Debugout("IsValidTOUser; Exception on parsing ID: " + ex.Message.ToString());
          rc = TOnlineUserValidation.BadID;
          return rc;
        }
        //---------------------------------------------------
        // Check TOnlineNr
        //---------------------------------------------------
        string strTOnlNrRegex = @"^\s*(?<TOnlineNr>\d{1,12})\s*$";
        try 
        {
          if ((null == TOUser.TOnlNr) || (!Regex.IsMatch(TOUser.TOnlNr, strTOnlNrRegex, RegexOptions.Singleline)))
          {
            rc = TOnlineUserValidation.BadTOnlineNr;
            return rc;
          }
        }
        catch (Exception ex)
        {
          TOAccessDataHelper.Debugout("IsValidTOUser; Exception on parsing TOnlineNr: " + ex.Message.ToString());
          rc = TOnlineUserValidation.BadTOnlineNr;
          return rc;
        }
        //---------------------------------------------------
        // Check Suffix
        //---------------------------------------------------
        string strSuffixRegex = @"^\s*(?<Suffix>\d{1,4})\s*$";
        try 
        {
          if ((null == TOUser.Suffix) || (!Regex.IsMatch(TOUser.Suffix, strSuffixRegex, RegexOptions.Singleline)))
          {
            rc = TOnlineUserValidation.BadSuffix;
          }
        }
        catch (Exception ex)
        {
          TOAccessDataHelper.Debugout("IsValidTOUser; Exception on parsing Suffix: " + ex.Message.ToString());
          rc = TOnlineUserValidation.BadSuffix;
        }
      }
      return rc;
    }

    public static string CreateTOUsername(TOnlineUser TOUser)
    {
      string User = null;
      // A null or invalid user yields null. For example, ID " 000111222333", number "123" and
      // suffix "1" give "000111222333#123#0001@t-online.de".
      if (TOnlineUserValidation.Success == IsValidTOUser(TOUser))
      {
        User = TOUser.ID.Trim()
                        + '#'
                        + TOUser.TOnlNr.Trim() + '#'
                        + TOUser.Suffix.Trim().PadLeft(4, '0')
                        + "@t-online.de";
      }
      return User;
    }

    #region Debug Output
    //--------------------------------------------------------------------------
    //
    // Write the output via the delegate that may be defined within the
    // context this class is used
    //
    [Conditional("DEBUG_OUT")]
    private static void Debugout(string str)
    {
      // Removed at compile time, together with its argument, unless DEBUG_OUT is defined.
      OutputHelper.WriteLine("TOAccessDataHelper: " + str);
    }
    #endregion
  }
}
