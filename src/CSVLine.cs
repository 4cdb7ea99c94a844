/*
 * Holds one measurement record of a device and renders it as a CSV data line; a static companion
 * method renders the matching header. When a line is created, the constructor fixes a number
 * format for each quantity from the application's logging decimal settings. It also copies the
 * device type string, serial number and humidity flag, so later changes to the device do not
 * affect an existing line. The device type string decides which optional columns appear: kelvin,
 * pressure and CO2 for EE895, and kelvin and dewpoint for EEH310. BuildLine writes the values in
 * the same order in which BuildFieldNameLine names them, using the separators and date pattern of
 * the CSVSettings passed to it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using EplusE;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Xml.Schema;
using EEHxComm;
using EplusE.UI.Helpers;

namespace EEHx
{
    /*********************************************************************/
    /// <summary>
    /// A helper class that holds one measurement line for later building a CSV file
    /// </summary>
    public class CSVLine
    {
        /*
         * 
         * Members
         * 
         */

        /* private members */
        string _DeviceType;
        string _SerialNumber;

        /// <summary>
        /// Custom numeric formats such as "0.00", built once in the constructor. Each quantity
        /// group has its own format, so decimal places can differ between humidity, temperature,
        /// CO2, pressure and dewpoint.
        /// </summary>
        string _CO2ValueFormat;
        string _HumidityValueFormat;
        string _TempValueFormat;
        string _PressureValueFormat;
        string _DewpointValueFormat;

        /// <summary>
        /// Copied from the device. It decides whether the humidity column is written, matching the
        /// RHAvail flag given to the header.
        /// </summary>
        bool _RHAvailable;

        /// <summary>
        /// Values that do not belong to the device type stay at 0, because the constructor stores
        /// them only inside the EE895 or EEH310 branch.
        /// </summary>
        int _Sample;
        DateTime _Time;
        double _RelHumidity;
        double _TempC;
        double _TempF;
        double _TempK;
        double _DewpC;
        double _DewpF;
        double _DewpK;
        double _PressureMbar;
        double _PressurePsi;
        double _CO2ppmMean;
        double _CO2ppmRaw;


        /* public properties */
        public int Sample
        {
            get { return _Sample; }
            set { if (_Sample != value) _Sample = value; }
        }

        public DateTime Time
        {
            get { return _Time; }
            set { if (_Time != value) _Time = value; }
        }

        public double RelHumidity
        {
            get { return _RelHumidity; }
            set { if (_RelHumidity != value) _RelHumidity = value; }
        }

        public double TempC
        {
            get { return _TempC; }
            set { if (_TempC != value) _TempC = value; }
        }

        public double TempF
        {
            get { return _TempF; }
            set { if (_TempF != value) _TempF = value; }
        }

        public double TempK
        {
            get { return _TempK; }
            set { if (_TempK != value) _TempK = value; }
        }

        public double DewpC
        {
            get { return _DewpC; }
            set { if (_DewpC != value) _DewpC = value; }
        }

        public double DewpF
        {
            get { return _DewpF; }
            set { if (_DewpF != value) _DewpF = value; }
        }

        public double DewpK
        {
            get { return _DewpK; }
            set { if (_DewpK != value) _DewpK = value; }
        }

        public double PressureMbar
        {
            get { return _PressureMbar; }
            set { if (_PressureMbar != value) _PressureMbar = value; }
        }

        public double PressurePsi
        {
            get { return _PressurePsi; }
            set { if (_PressurePsi != value) _PressurePsi = value; }
        }

        public double CO2ppmMean
        {
            get { return _CO2ppmMean; }
            set { if (_CO2ppmMean != value) _CO2ppmMean = value; }
        }

        public double CO2ppmRaw
        {
            get { return _CO2ppmRaw; }
            set { if (_CO2ppmRaw != value) _CO2ppmRaw = value; }
        }

        /*
         * 
         * Methods
         * 
         */

        public CSVLine(EEHxDevice pDevice, ReadEntry pReadEntry)
            : this(pDevice, pReadEntry.Sample, pReadEntry.Time, pReadEntry.RelHumidity, pReadEntry.TempC, 
                  pReadEntry.TempF, pReadEntry.TempK, pReadEntry.PressureMbar, pReadEntry.PressurePsi, 
                  pReadEntry.CO2ppmMean, pReadEntry.CO2ppmRaw, pReadEntry.DewpC, pReadEntry.DewpF,pReadEntry.DewpK)
        {
        }

        public CSVLine(EEHxDevice device, int pSample, DateTime pTime,
                double pRelativeHumidity, double pTemperatureCelsius, double pTemperatureF, 
                double pTemperatureK, double pPressureMbar, double pPressurePsi,
                double pCO2ppmMean, double pCO2ppmRaw,
                double pDewpC, double pDewpF, double pDewpK)
        {
            // Decimal places come from application settings, with 2 passed to ToInt32. The format
            // is "0." padded with zeros to 2 + decimals characters: 2 gives "0.00", so 71.6 is
            // written as 71.60, and 3 gives "0.000". With 0, "0." stays unchanged, because
            // PadRight never shortens a string.
            int iDecimals = AppSettings.GetValue("DecimalPlacesForLogging_RH", "").ToInt32(2);
            _HumidityValueFormat = "0.".PadRight(2 + iDecimals, '0');
            iDecimals = AppSettings.GetValue("DecimalPlacesForLogging_T", "").ToInt32(2);
            _TempValueFormat = "0.".PadRight(2 + iDecimals, '0');
            iDecimals = AppSettings.GetValue("DecimalPlacesForLogging_CO2", "").ToInt32(2);
            _CO2ValueFormat = "0.".PadRight(2 + iDecimals, '0');
            iDecimals = AppSettings.GetValue("DecimalPlacesForLogging_Pressure", "").ToInt32(2);
            _PressureValueFormat = "0.".PadRight(2 + iDecimals, '0');
            iDecimals = AppSettings.GetValue("DecimalPlacesForLogging_Dewpoint", "").ToInt32(2);
            _DewpointValueFormat = "0.".PadRight(2 + iDecimals, '0');


            // A null type or serial becomes an empty string. An empty type matches neither branch
            // below, so only humidity and the Celsius and Fahrenheit temperatures are kept.
            _DeviceType = device.TypeForDisplay ?? "";
            _SerialNumber = device.SerialNumber ?? "";
            _Sample = pSample;
            _Time = pTime;
            _RelHumidity = pRelativeHumidity;
            _TempC = pTemperatureCelsius;
            _TempF = pTemperatureF;
            // Exact, case-sensitive match on the display type. BuildLine repeats the same test, so
            // values stored here are always written and values not stored never get a column.
            if (_DeviceType == "EE895")
            {
                _TempK = pTemperatureK;
                _PressureMbar = pPressureMbar;
                _PressurePsi = pPressurePsi;
                _CO2ppmMean = pCO2ppmMean;
                _CO2ppmRaw = pCO2ppmRaw;
            }
            // Kelvin and dewpoint are stored only for this type; pressure and CO2 keep their
            // default 0.
            if (_DeviceType == "EEH310")
            {
                _TempK = pTemperatureK;
                _DewpC = pDewpC;
                _DewpF = pDewpF;
                _DewpK = pDewpK;
            }
            _RHAvailable = device.RHAvailable;
        }


        /// <summary>
        /// Header text without a line terminator. Example with RHAvail and deviceEE895 set and ";"
        /// as separator: Sample;DeviceType;SerialNumber;Date;Time;Relative Humidity;Temperature
        /// [deg C];Temperature [deg F];Temperature [K];Pressure [mbar];Pressure [psi];CO2 mean
        /// [ppm];CO2 raw [ppm].
        /// </summary>
        public static string BuildFieldNameLine(CSVSettings pSettings, bool deviceEE895, bool RHAvail, bool deviceEEH310)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Sample");
            sb.Append(pSettings.UsedFieldSeparator);
            sb.Append("DeviceType");
            sb.Append(pSettings.UsedFieldSeparator);
            sb.Append("SerialNumber");
            sb.Append(pSettings.UsedFieldSeparator);
            sb.Append("Date");
            sb.Append(pSettings.UsedFieldSeparator);
            sb.Append("Time");
            sb.Append(pSettings.UsedFieldSeparator);
            if (RHAvail)
            {
                sb.Append("Relative Humidity");
                sb.Append(pSettings.UsedFieldSeparator);
            }
            sb.Append("Temperature [deg C]");
            sb.Append(pSettings.UsedFieldSeparator);
            sb.Append("Temperature [deg F]");
            // Each optional block starts with a separator instead of ending with one, so the line
            // never has a trailing separator, whichever blocks are present. BuildLine uses the
            // same layout.
            if (deviceEE895)
            {
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append("Temperature [K]");
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append("Pressure [mbar]");
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append("Pressure [psi]");
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append("CO2 mean [ppm]");
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append("CO2 raw [ppm]");
            }
            // If both flags are true, both blocks are appended. CSVGenerator derives both flags
            // from one device.Type, so at most one of them is set there.
            if (deviceEEH310)
            {
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append("Temperature [K]");
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append("Dewpoint [deg C]");
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append("Dewpoint [deg F]");
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append("Dewpoint [K]");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Renders this record with the given settings. The result has no line terminator;
        /// CSVGenerator.CreateFileLine adds one.
        /// </summary>
        public string BuildLine(CSVSettings pSettings)
        {
            // A new NumberFormatInfo carries culture-independent defaults, so only the decimal
            // separator follows the settings. Example: with "," and format "0.00", 22.0 is written
            // as 22,00.
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = pSettings.DecimalSeparator;

            StringBuilder sb = new StringBuilder();

            //Sample counter
            sb.Append(Sample);
            sb.Append(pSettings.UsedFieldSeparator);

            //Device type
            sb.AppendFormat("\"{0}\"", _DeviceType);
            // Device type and serial number are wrapped in double quotes; all other fields are
            // written bare.
            sb.Append(pSettings.UsedFieldSeparator);

            //Device serialnumber
            sb.AppendFormat("\"{0}\"", _SerialNumber);
            sb.Append(pSettings.UsedFieldSeparator);

            //Currentdate
            try
            {
                // The configured pattern is spliced into a composite format string. An invalid
                // pattern throws here; the exception is caught, the cell reads "Invalid date
                // format", and the rest of the line is still written.
                sb.AppendFormat("{0:" + pSettings.DateFormatString + "}", _Time.Date);
            }
            catch
            {
                sb.Append("Invalid date format");
            }
            // The time below uses a fixed pattern with escaped ":" and "." characters, so it reads
            // like 14:05:09.37 whatever the culture or DateFormatString. Only the date follows the
            // settings.
            sb.Append(pSettings.UsedFieldSeparator);

            //Time
            sb.AppendFormat("{0:HH\\:mm\\:ss\\.ff}", Time);
            sb.Append(pSettings.UsedFieldSeparator);

            //Humidity
            if (_RHAvailable)
            {
                // Written only when the device reports humidity, so the column count matches a
                // header built with the same flag.
                sb.Append(RelHumidity.ToString(_HumidityValueFormat, nfi));
                sb.Append(pSettings.UsedFieldSeparator);
            }
            //Temperature
            sb.Append(TempC.ToString(_TempValueFormat, nfi));
            sb.Append(pSettings.UsedFieldSeparator);
            sb.Append(TempF.ToString(_TempValueFormat, nfi));
            // Uses the same string test as the constructor, so the extra columns appear exactly
            // when their values were stored.
            if (_DeviceType == "EE895")
            {
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append(TempK.ToString(_TempValueFormat, nfi));
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append(PressureMbar.ToString(_PressureValueFormat, nfi));
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append(PressurePsi.ToString(_PressureValueFormat, nfi));
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append(CO2ppmMean.ToString(_CO2ValueFormat, nfi));
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append(CO2ppmRaw.ToString(_CO2ValueFormat, nfi));
            }
            // The EEH310 block mirrors the header's kelvin and three dewpoint columns, each
            // preceded by a separator.
            if (_DeviceType == "EEH310")
            {
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append(TempK.ToString(_TempValueFormat, nfi));
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append(DewpC.ToString(_DewpointValueFormat, nfi));
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append(DewpF.ToString(_DewpointValueFormat, nfi));
                sb.Append(pSettings.UsedFieldSeparator);
                sb.Append(DewpK.ToString(_DewpointValueFormat, nfi));
            }
            return sb.ToString();
        }
    }
}
