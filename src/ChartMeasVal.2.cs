/*
 * One chart point: a value paired with its relative seconds.
 */
namespace EEHx
{
  public class ChartMeasVal
  {
    public double RelativeSeconds { get; set; }

    public double Value { get; set; }
  }
}
