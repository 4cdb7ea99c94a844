using System;
using QuaviTra.UI.Helpers;


namespace EEHx
{
  /// <summary>
  /// One reading as received from a device. TempF is computed in the constructor only; set it along
  /// with TempC if TempC changes.
  /// </summary>
  public class ReadEntry
  {
    private int _Sample;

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

    public ReadEntry(int pSample, DateTime pTime, double pRelativeHumidity, double pTemperatureCelsius)
    {
      _Sample = pSample;
      _Time = pTime;
      _RelHumidity = pRelativeHumidity;

      _TempC = pTemperatureCelsius;
      // 0 °C gives 32 °F, 100 °C gives 212 °F.
      _TempF = pTemperatureCelsius * 1.8 + 32;
    }

  }
}
