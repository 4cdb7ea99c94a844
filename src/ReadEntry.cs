/*
 * Holds one reading from a device: a sample number, a timestamp, and humidity, temperature,
 * pressure, CO2 and dew point values in several units. The four-value constructor derives
 * Fahrenheit from Celsius and leaves every other unit at 0. The full constructor chains to it and
 * then overwrites all units with the supplied values. CSVLine builds export rows from the sample,
 * time, humidity and Celsius of an entry.
 */
using System;
using EplusE.UI.Helpers;


namespace EEHx
{
  public class ReadEntry
  {
    private int _Sample;

    /// <summary>
    /// Setters assign only when the value differs and raise no change notification.
    /// </summary>
    public int Sample
    {
      get { return _Sample; }
      set { if (_Sample != value) { _Sample = value; } }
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

    private double _TempK;

    public double TempK
    {
      get { return _TempK; }
      set { if (_TempK != value) { _TempK = value; } }
    }

    private double _PressureMbar;

    public double PressureMbar
    {
      get { return _PressureMbar; }
      set { if (_PressureMbar != value) { _PressureMbar = value; } }
    }

    private double _PressurePsi;

    public double PressurePsi
    {
      get { return _PressurePsi; }
      set { if (_PressurePsi != value) { _PressurePsi = value; } }
    }

    private double _CO2ppmMean;

    public double CO2ppmMean
    {
      get { return _CO2ppmMean; }
      set { if (_CO2ppmMean != value) { _CO2ppmMean = value; } }
    }

    private double _CO2ppmRaw;

    public double CO2ppmRaw
    {
      get { return _CO2ppmRaw; }
      set { if (_CO2ppmRaw != value) { _CO2ppmRaw = value; } }
    }

    private double _DewpC;

    public double DewpC
    {
      get { return _DewpC; }
      set { if (_DewpC != value) { _DewpC = value; } }
    }

    private double _DewpF;

    public double DewpF
    {
      get { return _DewpF; }
      set { if (_DewpF != value) { _DewpF = value; } }
    }

    private double _DewpK;

    public double DewpK
    {
      get { return _DewpK; }
      set { if (_DewpK != value) { _DewpK = value; } }
    }

    /// <summary>
    /// Only TempF is derived, e.g. 25 °C gives 25 * 1.8 + 32 = 77 °F. TempK, pressure, CO2 and dew
    /// point stay 0.
    /// </summary>
    public ReadEntry(int pSample, DateTime pTime, double pRelativeHumidity, double pTemperatureCelsius)
    {
      _Sample = pSample;
      _Time = pTime;
      _RelHumidity = pRelativeHumidity;

      _TempC = pTemperatureCelsius;
      _TempF = pTemperatureCelsius * 1.8 + 32;
    }

    /// <summary>
    /// A reading with every unit as the device gave it; TempF is taken as given.
    /// </summary>
    public ReadEntry(int pSample, DateTime pTime, double pRelativeHumidity, double pTemperatureCelsius,
      double pTemperatureF, double pTemperatureK, double pPressureMbar, double pPressurePsi,
      double pCO2ppmMean, double pCO2ppmRaw, double pDewpC, double pDewpF, double pDewpK)
      : this(pSample, pTime, pRelativeHumidity, pTemperatureCelsius)
    {
      // Overwrites the TempF just derived by the chained constructor, so the device's value wins
      // even when it differs from C * 1.8 + 32.
      _TempF = pTemperatureF;
      _TempK = pTemperatureK;
      _PressureMbar = pPressureMbar;
      _PressurePsi = pPressurePsi;
      _CO2ppmMean = pCO2ppmMean;
      _CO2ppmRaw = pCO2ppmRaw;
      _DewpC = pDewpC;
      _DewpF = pDewpF;
      _DewpK = pDewpK;
    }

  }
}
