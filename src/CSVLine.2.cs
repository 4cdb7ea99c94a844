/*
 * Holds one measurement row and renders it as a CSV line under a CSVSettings: quoted device type
 * and serial number, the date in the configured pattern, the time to hundredths, and humidity and
 * both temperatures with the configured decimal separator. BuildFieldNameLine writes the matching
 * eight-column header. Both put UsedFieldSeparator between fields and none at the end. Rows come
 * either from a device plus a ReadEntry or from plain values, as CSVGenerator does for its sample.
 */
using System;
using System.Linq;
using System.Text;

namespace EEHx
{
  using System.Globalization;
  using EEHxComm;

  public class CSVLine
  {

    private int _Sample;

    public int Sample
    {
      get { return _Sample; }
      set { if (_Sample != value) { _Sample = value; } }
    }

    private string _DeviceType;

    public string DeviceType
    {
      get { return _DeviceType; }
      set { if (_DeviceType != value) { _DeviceType = value; } }
    }

    private string _SerialNumber;

    public string SerialNumber
    {
      get { return _SerialNumber; }
      set { if (_SerialNumber != value) { _SerialNumber = value; } }
    }

    private DateTime _Time;

    public DateTime Time
    {
      get { return _Time; }
      set { if (_Time != value) { _Time = value; } }
    }

    private double _RelHumidity;

    public double RelHumidity
    {
      get { return _RelHumidity; }
      set { if (_RelHumidity != value) { _RelHumidity = value; } }
    }

    private double _TempC;

    public double TempC
    {
      get { return _TempC; }
      set { if (_TempC != value) { _TempC = value; } }
    }

    private double _TempF;

    public double TempF
    {
      get { return _TempF; }
      set { if (_TempF != value) { _TempF = value; } }
    }

    public CSVLine(EEHxDevice pDevice, ReadEntry pReadEntry)
      : this(pDevice.TypeForDisplay, pDevice.SerialNumber, pReadEntry.Sample, pReadEntry.Time, pReadEntry.RelHumidity, pReadEntry.TempC)
    {
    }

    /// <summary>
    /// Null texts become empty strings, so the quoted fields print as "". TempF is always derived
    /// here, e.g. 22 °C gives 22 * 1.8 + 32 = 71.6 °F.
    /// </summary>
    public CSVLine(string pDeviceType, string pSerialNumber, int pSample, DateTime pTime, double pRelativeHumidity, double pTemperatureCelsius)
    {
      _DeviceType = pDeviceType == null ? "" : pDeviceType;
      _SerialNumber = pSerialNumber == null ? "" : pSerialNumber;
      _Sample = pSample;
      _Time = pTime;
      _RelHumidity = pRelativeHumidity;
      _TempC = pTemperatureCelsius;
      _TempF = pTemperatureCelsius * 1.8 + 32;
    }

    /// <summary>
    /// Number format with "." as the decimal point and no group separator, so ToNumberString can
    /// swap the point for any separator without meeting thousands separators.
    /// </summary>
    private static NumberFormatInfo nfI = new NumberFormatInfo() { NumberDecimalSeparator = ".", NumberGroupSeparator = "", NumberDecimalDigits = 2 };

    public static string BuildFieldNameLine(CSVSettings pSettings)
    {
      StringBuilder result = new StringBuilder();

      result.Append("Sample"); result.Append(pSettings.UsedFieldSeparator);
      result.Append("DeviceType"); result.Append(pSettings.UsedFieldSeparator);
      result.Append("SerialNumber"); result.Append(pSettings.UsedFieldSeparator);
      result.Append("Date"); result.Append(pSettings.UsedFieldSeparator);
      result.Append("Time"); result.Append(pSettings.UsedFieldSeparator);
      result.Append("Relative Humidity"); result.Append(pSettings.UsedFieldSeparator);
      result.Append("Temperature [deg C]"); result.Append(pSettings.UsedFieldSeparator);
      result.Append("Temperature [deg F]");

      return result.ToString();

    }


    public string BuildLine(CSVSettings pSettings)
    {

      StringBuilder result = new StringBuilder();


      result.Append(Sample); result.Append(pSettings.UsedFieldSeparator);
      result.AppendFormat("\"{0}\"", DeviceType); result.Append(pSettings.UsedFieldSeparator);
      result.AppendFormat("\"{0}\"", SerialNumber); result.Append(pSettings.UsedFieldSeparator);
      // A DateFormatString that is not a valid pattern, or that holds braces, makes the composite
      // format throw. The field then reads Invalid date format, and the separator appended after
      // the try keeps the column count at eight.
      try
      {
        result.AppendFormat("{0:" + pSettings.DateFormatString + "}", Time.Date);
      }
      catch
      {
        result.Append("Invalid date format");
      }
      result.Append(pSettings.UsedFieldSeparator);
      // Colon and point are escaped so they print literally whatever the culture's time separator,
      // e.g. 14:05:09.37.
      result.AppendFormat(@"{0:HH\:mm\:ss\.ff}", Time); result.Append(pSettings.UsedFieldSeparator);
      result.Append(ToNumberString(RelHumidity, pSettings.DecimalSeparator)); result.Append(pSettings.UsedFieldSeparator);
      result.Append(ToNumberString(TempC, pSettings.DecimalSeparator)); result.Append(pSettings.UsedFieldSeparator);
      result.Append(ToNumberString(TempF, pSettings.DecimalSeparator));

      return result.ToString();
    }

    /// <summary>
    /// Formats with the general format of nfI, then swaps "." for the separator from the settings,
    /// e.g. 71.6 with "," gives 71,6.
    /// </summary>
    private string ToNumberString(double pValue, string pDecimalSeparator)
    {
      return pValue.ToString(nfI).Replace(nfI.NumberDecimalSeparator, pDecimalSeparator);
    }
  }
}
