/*
 * Holds the user's CSV export choices (field separator, decimal separator, date pattern and header
 * flag), raising change notifications through INPBase and validating through IDataErrorInfo. A
 * FieldSeparator of TAB is stored as typed but handed to writers as a tab character via
 * UsedFieldSeparator, which CSVLine reads. Instances come from the persisted user settings with
 * culture fallbacks or from a copy of another instance, or are filled with local or en-US
 * defaults. StoreInfo writes them back.
 */
using System;


namespace EEHx
{
  using System.ComponentModel;
  using System.Globalization;
  using QuaviTra.UI.Helpers;

  public class CSVSettings : INPBase, IDataErrorInfo
  {

    static CultureInfo ciEN_US = new CultureInfo("en-US");

    private bool _FirstLineContainsFieldNames;

    public bool FirstLineContainsFieldNames
    {
      get { return _FirstLineContainsFieldNames; }
      set { SetProperty(ref _FirstLineContainsFieldNames, value, "FirstLineContainsFieldNames"); }
    }

    private string _DecimalSeparator;

    public string DecimalSeparator
    {
      get { return _DecimalSeparator; }
      set { SetProperty(ref _DecimalSeparator, value, () => DecimalSeparator); }
    }

    private string _FieldSeparator;

    public string FieldSeparator
    {
      get { return _FieldSeparator; }
      set {
        // UsedFieldSeparator is recomputed only when SetProperty returns true. "TAB" maps to "\t",
        // and any other value, such as ";", passes through unchanged.
        if (SetProperty(ref _FieldSeparator, value, () => FieldSeparator))
        {
          if (_FieldSeparator == "TAB")
          {
            UsedFieldSeparator = "\t";
          }
          else
          {
            UsedFieldSeparator = _FieldSeparator;
          }
        }
      }
    }

    private string _UsedFieldSeparator;

    public string UsedFieldSeparator
    {
      get { return _UsedFieldSeparator; }
      // Private setter: this value is only derived from FieldSeparator and is never persisted.
      private set { SetProperty(ref _UsedFieldSeparator, value, "UsedFieldSeparator"); }
    }

    private string _DateFormatString;

    public string DateFormatString
    {
      get { return _DateFormatString; }
      set { SetProperty(ref _DateFormatString, value, () => DateFormatString); }
    }

    /// <summary>
    /// Sets the two separators and the date pattern from en-US or the current culture.
    /// FirstLineContainsFieldNames is left as it is.
    /// </summary>
    public void CSVSetting(bool pUseEnglish = false)
    {
      if (pUseEnglish)
      {
        FieldSeparator = ENFieldSeparator;
        DateFormatString = ENDateFormatString;
        DecimalSeparator = ENDecimalSeparator;
      }
      else
      {
        FieldSeparator = LocalFieldSeparator;
        DateFormatString = LocalDateFormatString;
        DecimalSeparator = LocalDecimalSeparator;
      }
    }

    /// <summary>
    /// Each persisted string that is null or empty falls back to the current culture's value, and
    /// the header flag is copied as stored. FieldSeparator goes through its setter, which also
    /// fills UsedFieldSeparator.
    /// </summary>
    public static CSVSettings GetFromSettings()
    {

      CSVSettings result = new CSVSettings();


      if (!string.IsNullOrEmpty(Properties.Settings.Default.DecimalSeparator))
      {
        result.DecimalSeparator = Properties.Settings.Default.DecimalSeparator;
      }
      else
      {
        result.DecimalSeparator = LocalDecimalSeparator;
      }

      if (!string.IsNullOrEmpty(Properties.Settings.Default.DateFormatString))
      {
        result.DateFormatString = Properties.Settings.Default.DateFormatString;
      }
      else
      {
        result.DateFormatString = LocalDateFormatString;
      }

      if (!string.IsNullOrEmpty(Properties.Settings.Default.FieldSeparator))
      {
        result.FieldSeparator = Properties.Settings.Default.FieldSeparator;
      }
      else
      {
        result.FieldSeparator = LocalFieldSeparator;
      }

      result.FirstLineContainsFieldNames = Properties.Settings.Default.FirstLineContainsFieldNames;

      return result;

    }


    /// <summary>
    /// Copies the four user-settable values through their setters, so the copy derives its own
    /// UsedFieldSeparator.
    /// </summary>
    public static CSVSettings FromOtherInstance(CSVSettings csvs)
    {
      CSVSettings result = new CSVSettings()
        {
          DecimalSeparator = csvs.DecimalSeparator,
          DateFormatString = csvs.DateFormatString,
          FieldSeparator = csvs.FieldSeparator,
          FirstLineContainsFieldNames = csvs.FirstLineContainsFieldNames
        };

      return result;
    }

    /// <summary>
    /// Any exception from Save is swallowed, so the values stay in the in-memory settings even when
    /// they are not written to disk.
    /// </summary>
    public void StoreInfo()
    {

      Properties.Settings.Default.DecimalSeparator = DecimalSeparator;
      Properties.Settings.Default.DateFormatString = DateFormatString;
      Properties.Settings.Default.FieldSeparator = FieldSeparator;
      Properties.Settings.Default.FirstLineContainsFieldNames = FirstLineContainsFieldNames;
      try
      {
        Properties.Settings.Default.Save();
      }
      catch
      {
      }

    }

    #region local settings

    public static string LocalDateFormatString
    {
      get
      {
        try
        {
          // Escapes the culture's date separator so it prints literally in BuildLine, e.g.
          // dd.MM.yyyy with separator "." becomes dd\.MM\.yyyy. The catch returns that same fixed
          // pattern.
          return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.
            Replace(DateTimeFormatInfo.CurrentInfo.DateSeparator, @"\" + DateTimeFormatInfo.CurrentInfo.DateSeparator);
        }
        catch
        {
          return @"dd\.MM\.yyyy";
        }
      }
    }

    public static string LocalDecimalSeparator
    {
      get
      {
        try
        {
          return NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
        }
        catch
        {
          return ",";
        }
      }
    }

    public static string LocalFieldSeparator
    {
      get
      {
        try
        {
          // The field separator defaults to the culture's list separator; ";" is used only if
          // reading it throws.
          return CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        }
        catch
        {
          return ";";
        }
      }
    }

    #endregion

    #region EnglishSettings

    public static string ENDateFormatString
    {
      get
      {
        try
        {
          // Same escaping for en-US: M/d/yyyy becomes M\/d\/yyyy. In a custom pattern an unescaped
          // "/" prints the current culture's separator, so escaping keeps the slash under any
          // culture.
          return ciEN_US.DateTimeFormat.ShortDatePattern.Replace(ciEN_US.DateTimeFormat.DateSeparator, @"\" + ciEN_US.DateTimeFormat.DateSeparator);
        }
        catch
        {
          return @"M\/d\/yyyy";
        }
      }
    }

    public static string ENDecimalSeparator
    {
      get
      {
        try
        {
          return ciEN_US.NumberFormat.NumberDecimalSeparator;
        }
        catch
        {
          return ".";
        }
      }
    }

    public static string ENFieldSeparator
    {
      get
      {
        try
        {
          return ciEN_US.TextInfo.ListSeparator;
        }
        catch
        {
          return ",";
        }
      }
    }
    #endregion EnglishSettings

    #region IdataError
    public string Error
    {
      get { return null; }
    }

    /// <summary>
    /// Validates one property by name for binding. Null means valid, and any returned text is the
    /// error shown.
    /// </summary>
    public string this[string columnName]
    {
      get
      {
        switch (columnName)
        {
          case "DecimalSeparator": 
            // The value must be exactly one non-whitespace character and must differ from the raw
            // FieldSeparator, e.g. "," with a field separator of "," fails.
            if (string.IsNullOrWhiteSpace(_DecimalSeparator) || _DecimalSeparator.Length != 1)
            {
              return "Enter a valid separator";
            }
            else
            {
              if (_DecimalSeparator == _FieldSeparator)
              {
                return "Decimal separator and Field separator must be different";
              }
              else
              {
                return null;
              }
            }
          case "FieldSeparator": 
            // && binds before ||, so the value is valid when it is non-empty and either one
            // character (a space passes) or exactly TAB.
            if (string.IsNullOrEmpty(_FieldSeparator) || _FieldSeparator.Length != 1 && _FieldSeparator != "TAB")
            {
              return "Enter a valid separator";
            }
            else
            {
              if (_DecimalSeparator == _FieldSeparator)
              {
                return "Decimal separator and Field separator must be different";
              }
              else
              {
                return null;
              }
            }
          // Only blank patterns are rejected here; a bad pattern surfaces later as Invalid date
          // format in BuildLine.
          case "DateFormatString":
            if (string.IsNullOrWhiteSpace(_DateFormatString))
            {
              return "Enter a valid Format string";
            }
            else
            {
              return null;
            }
          default:
            return null;
        }
      }
    }

    #endregion
  }
}
