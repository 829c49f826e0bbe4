/*
 * Loads a CSV-like TextAsset of interface strings into per-language tables and serves them by
 * string ID for the chosen language. Init must run first. It parses the asset once (ParseTexts,
 * then SplitByLines, SplitByCells and AddText, with ParseComments reading the same rows) and then
 * picks the current language from the system setting or from the value saved in PlayerPrefs.
 * Lookups use the current SystemLanguage as an int key into the languages table, and a missing
 * language or ID yields TEXT_NOT_DEFINED. GetSystemLanguage(Fields) and GetInsideLanguageIndex
 * convert between spreadsheet columns and SystemLanguage values.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Scripts.Core.Common;

namespace Scripts.Core.Localizations
{
  public class LocalizationManager : MonoSingleton<LocalizationManager>
  {
    public const string TEXT_NOT_DEFINED = "<not defined>";
    /// <summary>
    /// Column order of each data row: each enum value is a cell index, so Comment is cell 0, ID is
    /// cell 1 and the languages are cells 2 to 13. Count (14) only ends the language loop in
    /// AddText. Reordering members changes which column is read.
    /// </summary>
    public enum Fields
    {
      // Master field ( Comment => ID ) ID equals to key
      Comment,
      ID,

      // Languages
      English,
      Russian,
      German,
      Italiano,
      French,
      Spanish,
      Brazilian_Portuguese,
      Korean,
      Japanese,
      Vietnamese,
      Chinese,
      ChineseTr,

      Count,
    }
    /// <summary>
    /// Text table for one language. SetText overwrites, so an ID that appears on several rows keeps
    /// the text of its last row.
    /// </summary>
    private class LanguageTexts
    {
      private Dictionary<string, string> texts;

      public LanguageTexts()
      {
        texts = new Dictionary<string, string>();
      }

      public void SetText(string id, string text)
      {
        texts[id] = text;
      }

      public string GetText(string id)
      {
        if (!texts.ContainsKey(id))
        {
          return TEXT_NOT_DEFINED;
        }

        return texts[id];
      }
    }
    private SystemLanguage currentLang = SystemLanguage.English;
    /// <summary>
    /// Keyed by (int)SystemLanguage and filled only for the twelve languages that
    /// GetSystemLanguage(Fields) maps.
    /// </summary>
    private Dictionary<int, LanguageTexts> languages = new Dictionary<int, LanguageTexts>();
    /// <summary>
    /// Comment cell per ID, filled by ParseComments.
    /// </summary>
    private Dictionary<string, string> comments = new Dictionary<string, string>();
    [SerializeField]
    private TextAsset languagesData;
    /// <summary>
    /// When true, Init ignores the language saved in PlayerPrefs.
    /// </summary>
    [SerializeField]
    private bool alwaysAutoDetect = true;
    [SerializeField]
    public SystemLanguage debugLanguage = SystemLanguage.English;
    [SerializeField]
    private bool _debugLanguage = false;

    private bool alreadyParsed;

    /// <summary>
    /// Returns TEXT_NOT_DEFINED when the current language has no table, for example after
    /// SetCurrentLanguage with a language that has no column.
    /// </summary>
    public string GetText(string id)
    {
      string text = string.Empty;

      if (!languages.ContainsKey((int)currentLang))
      {
        return TEXT_NOT_DEFINED;
      }

      text = languages[(int)currentLang].GetText(id);

      return text;
    }

    public string GetComment(string id)
    {
      string comment = string.Empty;

      if (!comments.ContainsKey(id))
      {
        return TEXT_NOT_DEFINED;
      }

      comment = comments[id];

      return comment;
    }

    /// <summary>
    /// Parsing comes first so that lookups work. SetCurrentLanguage also saves the choice, so even
    /// an auto-detected language is written under TOKEN_CUR_LANG.
    /// </summary>
    public override void Init()
    {
      ParseTexts();
      if (alwaysAutoDetect)
      {
        DetectLanguage();
      }
      else
      {
        if (!PlayerPrefs.HasKey(TOKEN_CUR_LANG))
        {
          DetectLanguage();
        }
        else
        {
          int lang = PlayerPrefs.GetInt(TOKEN_CUR_LANG);
          SetCurrentLanguage((SystemLanguage)lang);
        }
      }
    }

    public void SetCurrentLanguage(SystemLanguage lang)
    {
      currentLang = lang;
      PlayerPrefs.SetInt(TOKEN_CUR_LANG, (int)currentLang);
    }

    public SystemLanguage GetCurrentLanguage()
    {
      return currentLang;
    }
    public SystemLanguage GetSystemLanguage()
    {
      return Application.systemLanguage;
    }

    /// <summary>
    /// Picks the system language if it appears in langs, otherwise defaultLang. For example, langs
    /// {English, Russian} on a German device gives defaultLang. With _debugLanguage set, both
    /// arguments are ignored and debugLanguage is taken instead.
    /// </summary>
    public void AutoDetectLanguage(SystemLanguage[] langs, SystemLanguage defaultLang)
    {
      if ( _debugLanguage )
      {
        SetCurrentLanguage(debugLanguage);
        return;
      }

      int detectedIndex = Array.FindIndex(langs, l => l == Application.systemLanguage);
      if (detectedIndex == -1)
      {
        SetCurrentLanguage(defaultLang);
      }
      else
      {
        SetCurrentLanguage(langs[detectedIndex]);
      }
    }

    /// <summary>
    /// Unknown, or a language with no column of texts, falls back to English; any other system
    /// language is taken as it is.
    /// </summary>
    private void DetectLanguage()
    {
      SystemLanguage lang = SystemLanguage.English;
      if (this.GetSystemLanguage() != SystemLanguage.Unknown && languages.ContainsKey((int)this.GetSystemLanguage()))
      {
        lang = this.GetSystemLanguage();
      }
      SetCurrentLanguage(lang);
    }

    private void ParseTexts()
    {
      if (alreadyParsed)
      {
        return;
      }

      // Every row is split twice, by ParseComments and for AddText, both honouring quotes. Row 0
      // is the header and is skipped.
      string text = languagesData.text;
      string[] lines = SplitByLines(text);
      for (int i = 0; i < lines.Length; ++i)
      {
        if (i == 0) // skip first line
        {
          continue;
        }

        ParseComments(lines[i]);

        string[] cellsInLine = SplitByCells(lines[i]);
        AddText(cellsInLine);
      }

      alreadyParsed = true;
    }

    private void ParseComments(string line)
    {
      string[] cellsInLine = SplitByCells(line);
      // Comment + 2 is 2, the minimum cell count for index ID to exist.
      if (cellsInLine.Length >= (int)Fields.Comment + 2)
      {
        comments[cellsInLine[(int)Fields.ID]] = cellsInLine[(int)Fields.Comment];
      }
    }

    /// <summary>
    /// Splits only on CR LF pairs, so a lone LF stays inside its line. The loop stops one short of
    /// the end because it reads text[i + 1]. For "a\r\nb\r\n" it returns "a" and "b", with no empty
    /// last entry.
    /// </summary>
    private string[] SplitByLines(string text)
    {
      List<string> lineArr = new List<string>();

      int startIndex = 0;
      string currentLine = string.Empty;
      for (int i = 0; i < text.Length - 1; ++i)
      {
        if ((text[i] == (char)13) && (text[i + 1] == (char)10))
        {
          currentLine = text.Substring(startIndex, i - startIndex);
          lineArr.Add(currentLine);

          ++i;
          startIndex = i + 1;
        }
      }

      if (startIndex < text.Length)
      {
        lineArr.Add(text.Substring(startIndex, text.Length - startIndex));
      }

      return lineArr.ToArray();
    }

    /// <summary>
    /// quotationIndex1 is the start of a quoted cell's content, or -1 outside quotes;
    /// cellSplitIndex0 is the start of the current unquoted cell. A blank line gives one empty
    /// cell, and a line without a comma one cell. Example: for
    /// ,hello,"Hi, there",Hallo the comma at 0 adds an empty cell and the comma at 6 adds hello.
    /// The quote at 7 opens a cell at 8, the comma at 10 is passed over inside the quotes, the
    /// quote-comma pair ending at 18 adds Hi, there, and the end of the line adds Hallo.
    /// </summary>
    private string[] SplitByCells(string sLine)
    {
      List<string> cellsInLine = new List<string>();

      int quotationIndex1 = -1;
      int cellSplitIndex0 = 0;

      // Runs one step past the end to flush the last cell. Inside quotes the last character, the
      // closing quote, is dropped, and a trailing comma adds an empty last cell.
      for (int i = 0; i < sLine.Length + 1; i++)
      {
        if (i == sLine.Length)
        { // last
          if (quotationIndex1 != -1)
          {
            string word = sLine.Substring(quotationIndex1, i - 1 - quotationIndex1);
            AddWord(word, cellsInLine);
          }
          else if ((quotationIndex1 == -1) && (i == 0 || sLine[i - 1] != ','))
          {
            string ceil = sLine.Substring(cellSplitIndex0, i - cellSplitIndex0);
            AddWord(ceil, cellsInLine);
          }
          else
          {
            AddWord(string.Empty, cellsInLine);
          }
        }
        else if ((quotationIndex1 == -1) && (sLine[i] == ','))
        {
          if (cellSplitIndex0 == -1)
          {
            cellSplitIndex0 = i;
          }
          string word = sLine.Substring(cellSplitIndex0, i - cellSplitIndex0);
          AddWord(word, cellsInLine);
          cellSplitIndex0 = i + 1;
        }
        else if ((quotationIndex1 == -1) && (sLine[i] == '"'))
        {
          quotationIndex1 = i + 1;
        }
        else if ((quotationIndex1 != -1) && (sLine[i - 1] == '"') && (sLine[i] == ','))
        {
          string word = sLine.Substring(quotationIndex1, i - 1 - quotationIndex1);
          AddWord(word, cellsInLine);
          quotationIndex1 = -1;
          cellSplitIndex0 = i + 1;
        }
      }

      return cellsInLine.ToArray();
    }

    private void AddWord(string word, List<string> arr)
    {
      // Collapses the CSV escape "" into a single quote.
      word = word.Replace("\"\"", "\"");
      arr.Add(word);
    }

    private void AddText(string[] texts)
    {
      // Rows with at most one cell have no ID and are skipped.
      if (texts.Length <= 1)
      {
        return;
      }

      string id = texts[(int)Fields.ID];

      if (id.Length == 0)
      {
        return; // skip
      }

      // remove \r at end
      if (id[id.Length - 1] == (char)13)
      {
        id = id.Substring(0, id.Length - 1);
      }

      id = id.Trim();

      if ((id == string.Empty) || (id == "\r")) // skip
      {
        return;
      }

      // Cell i becomes the text of the language that GetSystemLanguage maps it to. For example,
      // cell 3 (Russian) goes to languages[(int)SystemLanguage.Russian].
      for (int i = (int)Fields.English; i < (int)Fields.Count; i++)
      {
        int sysLang = (int)GetSystemLanguage((Fields)i);
        // A row may end before the last languages, as a row without trailing commas does.
        string text = i < texts.Length ? texts[i] : string.Empty;
        if (!languages.ContainsKey(sysLang))
        {
          languages[sysLang] = new LanguageTexts();
        }
        languages[sysLang].SetText(id, text);
      }
    }

    /// <summary>
    /// Maps a spreadsheet column to its SystemLanguage. Comment, ID, Count and any other value give
    /// English.
    /// </summary>
    public static SystemLanguage GetSystemLanguage(Fields f)
    {
      switch (f)
      {
        case Fields.English: return SystemLanguage.English;
        case Fields.Russian: return SystemLanguage.Russian;
        case Fields.German: return SystemLanguage.German;
        case Fields.Italiano: return SystemLanguage.Italian;
        case Fields.French: return SystemLanguage.French;
        case Fields.Spanish: return SystemLanguage.Spanish;
        case Fields.Brazilian_Portuguese: return SystemLanguage.Portuguese;
        case Fields.Korean: return SystemLanguage.Korean;
        case Fields.Japanese: return SystemLanguage.Japanese;
        case Fields.Vietnamese: return SystemLanguage.Vietnamese;
        case Fields.Chinese: return SystemLanguage.ChineseSimplified;
        case Fields.ChineseTr: return SystemLanguage.ChineseTraditional;
        default: return SystemLanguage.English;
      }
    }

    /// <summary>
    /// Inverse of GetSystemLanguage(Fields), returning a column index. For example,
    /// ChineseTraditional gives 13, and unmapped languages give English's column 2.
    /// </summary>
    public static int GetInsideLanguageIndex(SystemLanguage sysLang)
    {
      switch (sysLang)
      {
        case SystemLanguage.English:
          return (int)Fields.English;
        case SystemLanguage.Russian:
          return (int)Fields.Russian;
        case SystemLanguage.German:
          return (int)Fields.German;
        case SystemLanguage.Italian:
          return (int)Fields.Italiano;
        case SystemLanguage.French:
          return (int)Fields.French;
        case SystemLanguage.Spanish:
          return (int)Fields.Spanish;
        case SystemLanguage.Portuguese:
          return (int)Fields.Brazilian_Portuguese;
        case SystemLanguage.Korean:
          return (int)Fields.Korean;
        case SystemLanguage.Japanese:
          return (int)Fields.Japanese;
        case SystemLanguage.Vietnamese:
          return (int)Fields.Vietnamese;
        case SystemLanguage.ChineseSimplified:
          return (int)Fields.Chinese;
        case SystemLanguage.ChineseTraditional:
          return (int)Fields.ChineseTr;
        default:
          return (int)Fields.English;
      }
    }

    /// <summary>
    /// PlayerPrefs key that holds the current language as its int SystemLanguage value.
    /// </summary>
    public const string TOKEN_CUR_LANG = "cur_lang";
  }//_LMG
}//_namespace
