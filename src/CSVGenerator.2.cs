/*
 * Turns CSVSettings and CSVLine objects into CSV text: an optional header from
 * CSVLine.BuildFieldNameLine, then one CSVLine.BuildLine result per record, with each line ended
 * by LineSeparator (CRLF from the constructor). The same settings object is read on every call, so
 * later changes to it show up in later output.
 */
using System;

namespace EEHx
{
  public class CSVGenerator
  {

    private string _LineSeparator;

    public string LineSeparator
    {
      get { return _LineSeparator; }
      set { if (_LineSeparator != value) { _LineSeparator = value; } }
    }

    private CSVSettings _Settings;

    public CSVSettings Settings
    {
      get { return _Settings; }
      set { if (_Settings != value) { _Settings = value; } }
    }

    public CSVGenerator(CSVSettings pSettings)
    {
      Settings = pSettings;
      _LineSeparator = "\r\n";
    }

    /// <summary>
    /// Previews the current settings with two made-up rows: samples 1 and 2, stamped 70 seconds
    /// before now and now, at 35 and 36 % humidity and 22 and 23 °C.
    /// </summary>
    public string GenerateSample()
    {
      string result = "";

      if (_Settings.FirstLineContainsFieldNames)
      {
        result += CSVLine.BuildFieldNameLine(_Settings);
        result += LineSeparator;
      }

      CSVLine csvl1 = new EEHx.CSVLine("DevType", "SerialNum", 1, System.DateTime.Now.AddSeconds(-70), 35, 22);
      result += csvl1.BuildLine(_Settings);
      result += LineSeparator;

      CSVLine csvl2 = new EEHx.CSVLine("DevType", "SerialNum", 2, System.DateTime.Now, 36, 23);
      result += csvl2.BuildLine(_Settings);
      result += LineSeparator;

      return result;

    }

    public string CreateFileStart()
    {
      string result = "";

      if (_Settings.FirstLineContainsFieldNames)
      {
        result += CSVLine.BuildFieldNameLine(_Settings);
        result += LineSeparator;
      }

      return result;

    }

    public string CreateFileLine(CSVLine pcsvLine)
    {
      string result = "";

      if (pcsvLine != null)
      {
        result += pcsvLine.BuildLine(_Settings);
        result += LineSeparator;
      }

      return result;

    }



  }

}
