using System.Windows.Controls;
using EEHxComm;

namespace EEHx
{
    /************************************************************************************/
    /// <summary>Actual measured value for internal use inside the logger</summary>
    public class ChartMeasVal
    {
        /// <summary>
        /// Time as an offset in seconds, not a clock time.
        /// </summary>
        public double RelativeSeconds { get; set; }
        public double Value { get; set; }
    }
        
}
