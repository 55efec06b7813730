/*
 * Turns a printer event code into the text and button settings for an error dialog, read from an
 * INI error table. GetErrorMessageIni finds the table path through GetHelpFile. For D1000 and D500
 * that path is fixed. For other models it is a registry value whose name GetLocalHelpFile picks
 * from the current culture. The path and its model are kept in static fields shared by every
 * caller. The table file itself is parsed on each call, and placeholders in the messages are
 * filled from the ink table and the event parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading;
using IniParser;
using IniParser.Model;
using Microsoft.Win32;
using BeltaLix.Data;
using BeltaLix.Status;
using GarveVex;

namespace SLDOutput.Event
{
  public static class ErrorCode
  {
    /// <summary>
    /// Path of the error table resolved last; null until the first lookup, and reused while the
    /// model stays the same.
    /// </summary>
    private static string _helpFile;

    /// <summary>
    /// Model the cached path belongs to; asking for a different model makes GetErrorMessageIni
    /// resolve the path again.
    /// </summary>
    private static PrinterModelEnum _helpFileModel;

    /// <summary>
    /// Placeholder in Message2 that InsertMacro fills with ink names, one occurrence per event
    /// parameter.
    /// </summary>
    private const string MacroInk = @"$MACRO_INK$";

    /// <summary>
    /// Placeholder in Message3 that InsertMacroNumber fills with event parameter values, one
    /// occurrence per parameter.
    /// </summary>
    private const string MacroNumber = @"$MACRO_NUMBER$";

    /// <summary>
    /// Combine error.ini and culture folder to the path for SLDSetting_errorcode.ini
    /// </summary>
    /// <param name="modelEnum"></param>
    /// <param name="is64"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    private static string GetHelpFile(PrinterModelEnum modelEnum, bool is64, string key)
    {
      // D1000 and D500 ignore is64 and key and always get a fixed path under the 32-bit Program
      // Files folder.
      if (modelEnum == PrinterModelEnum.D1000)
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) +
               @"\MIVOLIX\SL-D1000 Series\common\error_table\PSM_ErrorCtrl_EN.ert";
      }
      if (modelEnum == PrinterModelEnum.D500)
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) +
               @"\MIVOLIX\SL-D500 Series\common\error_table\PSM_ErrorCtrl_EN.ert";
      }

      // For D700, the path is the registry value named by key; a missing key, a missing value or a
      // registry exception falls through to the fallback path at the end.
      if (modelEnum == PrinterModelEnum.D700)
      {
        // On a 64-bit OS the key is read under Wow6432Node, where the registry keeps the entries
        // of 32-bit software.
        if (is64)
        {
          try
          {
            var obValue = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\MIVOLIX\SL-D700")?.GetValue(key);
            if (obValue != null)
            {
              return obValue as string;
            }
          }
          catch (Exception)
          {
          }
        }
        else
        {
          try
          {
            var obValue = Registry.LocalMachine.OpenSubKey(@"Software\MIVOLIX\SL-D700")?.GetValue(key);
            if (obValue != null)
              return obValue as string;
          }
          catch (Exception)
          {
          }
        }
      }
      else
      {
        // Every model other than D1000, D500 and D700 reads the D800 Series key in the same way.
        if (is64)
        {
          try
          {
            var obValue = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\MIVOLIX\SL-D800 Series")?.GetValue(key);
            if (obValue != null)
              return obValue as string;
          }
          catch (Exception)
          {
          }
        }
        else
        {
          try
          {
            var obValue = Registry.LocalMachine.OpenSubKey(@"Software\MIVOLIX\SL-D800 Series")?.GetValue(key);
            if (obValue != null)
              return obValue as string;
          }
          catch (Exception)
          {
          }
        }
      }
      // Fallback when no registry value was found: the English table in the application's base
      // directory.
      return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PSM_ErrorCtrl_EN.ert");

    }

    /// <summary>
    /// Get the file from the culture
    /// </summary>
    /// <param name="culture"></param>
    /// <returns></returns>
    private static string GetLocalHelpFile(string culture)
    {
      // Only the two-letter language prefix counts, so ja-JP gives the JP key and zh-TW the ZH-CN
      // key; any language not listed gives the EN key.
      switch (culture.Substring(0, 2))
      {
        case "ja":
          return "ErrorTable_JP";
        case "fr":
          return "ErrorTable_FR";
        case "de":
          return "ErrorTable_DE";
        case "es":
          return "ErrorTable_ES";
        case "it":
          return "ErrorTable_IT";
        case "nl":
          return "ErrorTable_NL";
        case "zh":
          return "ErrorTable_ZH-CN";
        default:
          return "ErrorTable_EN";
      }
    }


    /// <summary>
    /// Returns Message1 and Message2 as "unknown" when the table can't be read or has no section
    /// for the code; other exceptions, such as a non-numeric button count, reach the caller.
    /// </summary>
    public static ErrorData GetErrorMessageIni(PrinterModelEnum modelEnum, int code, int[] eventInfo)
    {
      // The resolved file path is cached with the culture of the call that resolved it, and is
      // resolved again when another model asks.
      if (_helpFile == null || _helpFileModel != modelEnum)
      {
        _helpFileModel = modelEnum;
        var culture = Thread.CurrentThread.CurrentCulture;
        // The bitness of the OS, not of the process, picks which registry view is read.
        if (Environment.Is64BitOperatingSystem)
        {
          _helpFile = GetHelpFile(modelEnum, true, GetLocalHelpFile(culture.Name));
        }
        else
        {
          _helpFile = GetHelpFile(modelEnum, false, GetLocalHelpFile(culture.Name));
        }
      }

      var parser = new FileIniDataParser();
      var errorData = new ErrorData();

      IniData data;
      try
      {
        data = parser.ReadFile(_helpFile);
      }
      catch (Exception)
      {
        errorData.Message1 = "unknown";
        errorData.Message2 = "unknown";
        return errorData;
      }
      // Sections are keyed by the decimal event code; an unknown code gives the same answer as an
      // unreadable table, and a missing key an empty text.
      if (!data.Sections.ContainsSection($"{code}"))
      {
        errorData.Message1 = "unknown";
        errorData.Message2 = "unknown";
        return errorData;
      }
      KeyDataCollection section = data[$"{code}"];
      errorData.ErrorID        = section[nameof(errorData.ErrorID)];
      // ReplaceLineFeeds turns a missing key into an empty string, so the Contains checks below
      // never see null.
      errorData.Message1       = ReplaceLineFeeds(section[nameof(errorData.Message1)]);
      errorData.Message2       = ReplaceLineFeeds(section[nameof(errorData.Message2)]);
      if (errorData.Message2.Contains(MacroInk))
      {
        // The MACRO_INK section is read only when the placeholder is present.
        var dictionary = GetInks(data["MACRO_INK"]);
        errorData.Message2 = InsertMacro(errorData.Message2, eventInfo, dictionary);
      }

      errorData.Message3   = ReplaceLineFeeds(section[nameof(errorData.Message3)]);
      if (errorData.Message3.Contains(MacroNumber))
      {
        errorData.Message3 = InsertMacroNumber(errorData.Message3, eventInfo);
      }
      // Convert.ToInt32 turns a missing key (null) into 0, so absent button or recovery counts
      // read as 0.
      errorData.NumberOfButton = Convert.ToInt32(section[nameof(errorData.NumberOfButton)]);
      errorData.ButtonString1  = section[nameof(errorData.ButtonString1)];
      errorData.ButtonString2  = section[nameof(errorData.ButtonString2)];
      errorData.ButtonString3  = section[nameof(errorData.ButtonString3)];
      errorData.ButtonString4  = section[nameof(errorData.ButtonString4)];
      errorData.AutoRecovery   = Convert.ToInt32(section[nameof(errorData.AutoRecovery)]);
      errorData.AutoRecoveryForDriver   = Convert.ToInt32(section[nameof(errorData.AutoRecoveryForDriver)]);
      errorData.Comment        = ReplaceLineFeeds(section[nameof(errorData.Comment)]);
      return errorData;
    }

    /// <summary>
    /// dedicated method to handle line feeds in a weird formatted ini key values
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private static string ReplaceLineFeeds(string s)
    {
      // The table writes line breaks as the two characters backslash and n; each becomes a space,
      // so "Open\ncover" turns into "Open cover". A null value becomes an empty string.
      return s?.Replace(@"\n", " ") ?? string.Empty;
    }

    /// <summary>
    /// Get all of the inks names
    /// </summary>
    /// <param name="inkvalue"></param>
    /// <returns></returns>
    private static Dictionary<int, string> GetInks(KeyDataCollection inkvalue)
    {
      // Ink numbers 0 to 7 map to the values of keys "0" to "7" in the MACRO_INK section.
      return new Dictionary<int, string>
      {
        {0, inkvalue["0"]},
        {1, inkvalue["1"]},
        {2, inkvalue["2"]},
        {3, inkvalue["3"]},
        {4, inkvalue["4"]},
        {5, inkvalue["5"]},
        {6, inkvalue["6"]},
        {7, inkvalue["7"]},
      };
    }

    /// <summary>
    /// Fills placeholders left to right with eventinfo[0], eventinfo[1] and so on, so "Tray
    /// $MACRO_NUMBER$" with {3} gives "Tray 3". A null eventinfo gives an empty string rather than
    /// the unchanged message.
    /// </summary>
    public static string InsertMacroNumber(string message, int[] eventinfo)
    {
      if (eventinfo == null)
      {
        return string.Empty;
      }

      var regex = new Regex(Regex.Escape(MacroNumber));
      var result = message;
      var count = 0;

      do
      {
        // The count argument 1 makes Replace change only the leftmost remaining placeholder, which
        // lets each occurrence get its own parameter.
        result = regex.Replace(result, $"{eventinfo[count]}", 1);
        count++;
      } while (result.Contains(MacroNumber));
      return result;
    }

    /// <summary>
    /// Insert the ink macro into the message
    /// </summary>
    /// <param name="message"></param>
    /// <param name="eventinfo"></param>
    /// <param name="inks"></param>
    /// <returns></returns>
    private static string InsertMacro(string message, int[]? eventinfo, Dictionary<int, string>? inks)
    {
      // A null eventinfo or ink table gives an empty string rather than the unchanged message.
      if (inks != null && eventinfo != null)
      {
        var regex = new Regex(Regex.Escape(MacroInk));
        var result = message;
        var count = 0;

        do
        {
          // The n-th parameter is an ink number. If it is not in the table, the placeholder stays
          // and the next parameter fills it, so eventinfo {9, 2} with one placeholder gives the
          // name of ink 2.
          var inkevent = eventinfo[count];
          if (inks.ContainsKey(inkevent))
          {
            result = regex.Replace(result, inks[inkevent], 1);
          }
          count++;
        } while (count < 8 && result.Contains(MacroInk));

        return result;
      }

      return "";
    }

    private static string? GetInk(IniData p, int number)
    {
      // Reads one ink name from the MACRO_INK section by its number.
      return p["MACRO_INK"][$"{number}"];
    }
  }
}
