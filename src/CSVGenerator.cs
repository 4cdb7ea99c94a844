/*
 * Turns measurement data into CSV text, following a CSVSettings object: a header line and then one
 * line per record. For single-device logging, the header comes from CSVLine.BuildFieldNameLine and
 * each record from CSVLine.BuildLine, with LineSeparator appended after each line. GenerateSample
 * runs this same path on two fixed records to build a preview. For EE240 transmitters, a separate
 * pair of methods writes its own fixed header and one row per measured value of every linked
 * probe. Every method reads the shared settings object when it is called, so a change to that
 * object shows up on the next call; the methods return strings and write nothing themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using EEHxComm;
using EplusE;
using EEHx.Properties;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using EplusE.UI.Helpers;

namespace EEHx
{
    /*********************************************************************/
    /// <summary>
    /// A helper class that builds a CSV file with provided lines and settings
    /// </summary>
    public class CSVGenerator
    {
        /*
         * 
         * Members
         * 
         */

        /* private members */
        string _LineSeparator;
        /// <summary>
        /// Held by reference. Every method reads the header flag and separators from it on each
        /// call, so it must be non-null before any generating method runs.
        /// </summary>
        CSVSettings _Settings;


        /* public properties */
        public string LineSeparator
        {
            get { return _LineSeparator; }
            set { if (_LineSeparator != value) _LineSeparator = value; }
        }

        public CSVSettings Settings
        {
            get { return _Settings; }
            // Replaces the settings used by later calls. A null value makes each generating method
            // throw when it dereferences _Settings.
            set { if (_Settings != value) _Settings = value; }
        }

        /*
         * 
         * Methods
         * 
         */

        /* constructor */
        public CSVGenerator(CSVSettings pSettings)
        {
            Settings = pSettings;
            // CR LF ends every emitted line, including the last one, so chunks returned by
            // successive calls can be concatenated directly.
            _LineSeparator = "\r\n";
        }


        /* public methods */
        public string GenerateSample(EEHxDevice device)
        {
            string r = "";
            if (_Settings.FirstLineContainsFieldNames)
            {
                // Header columns are chosen from device.Type and RHAvailable, while
                // CSVLine.BuildLine picks its columns from the TypeForDisplay string and the same
                // RHAvailable. Both type checks must agree, or the data columns will not line up
                // under the header.
                r += CSVLine.BuildFieldNameLine(_Settings, device.Type == EEHxType.EE895, device.RHAvailable, (device.Type == EEHxType.EEH310));
                r += LineSeparator;
            }

            // Fixed values in constructor order: RH 35, 22 °C, 71.6 °F, 295.15 K, 962.5 mbar, 14.0
            // psi, CO2 775 mean and 774.8 raw, dewpoint 22 °C, 71.6 °F, 295.15 K. This first row
            // is stamped 70 seconds before the second. CSVLine keeps the kelvin, pressure and CO2
            // values only for an EE895, and kelvin and dewpoint only for an EEH310.
            CSVLine csvLine1 = new CSVLine(device, 1, DateTime.Now.AddSeconds(-70), 35.0, 22.0, 71.6, 295.15, 962.5, 14.0, 775.0,774.8,22.0,71.6,295.15);
              r += csvLine1.BuildLine(_Settings);
            r += LineSeparator;

            // The second row is stamped now, with slightly different humidity, temperature,
            // pressure and CO2 values, so the two rows are distinguishable in the preview.
            CSVLine csvLine2 = new CSVLine(device, 2, DateTime.Now, 36.0, 23.0, 73.4, 296.15, 950.0, 13.7, 778,777.5,22.0,71.6,295.15);
            r += csvLine2.BuildLine(_Settings);
            r += LineSeparator;

            return r;
        }

        public string CreateFileStart(EEHxDevice device)
        {
            string r = "";
            // Returns an empty string when the header flag is off. Otherwise it returns the same
            // header line that GenerateSample puts in front of its rows.
            if (_Settings.FirstLineContainsFieldNames)
            {
                r += CSVLine.BuildFieldNameLine(_Settings, device.Type == EEHxType.EE895, device.RHAvailable, device.Type == EEHxType.EEH310);
                r += LineSeparator;
            }
            return r;
        }

        /// <summary>
        /// Header for the EE240 export. Its 20 names must stay in the same order as the values
        /// written by the EE240 CreateFileLine overload. Each name, including the last, is followed
        /// by the field separator before LineSeparator, just as the data rows end with a separator.
        /// The result is empty when the header flag is off.
        /// </summary>
        public string CreateFileStart(EE240Transmitters transmitters, EE240Probes probes)
        {
            StringBuilder sb = new StringBuilder();
            if (_Settings.FirstLineContainsFieldNames)
            {
                sb.Append("Transmitter-SerialNr");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Transmitter-Name");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Alertcode");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Transmitter-Devtyp");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Volt-Battery");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Volt-E2Bus");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Up-Time");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("RSSI-%");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("RSSI-Value");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("ATAI-Retries");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Total-TxDur");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Age");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Update-Intervall-Sek");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Sensor-SerialNr");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Sensor-Alertcode");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Sensor-Probtyp");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Sensor-Suptyp");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Messwert-Name");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Messwert");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append("Zeitpunkt");
                sb.Append(_Settings.UsedFieldSeparator);
                sb.Append(LineSeparator);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A null line gives an empty string rather than a blank line.
        /// </summary>
        public string CreateFileLine(CSVLine pcsvLine)
        {
            string r = "";
            if (pcsvLine != null)
            {
                r += pcsvLine.BuildLine(_Settings);
                r += LineSeparator;
            }

            return r;
        }

        /// <summary>
        /// Flattens the EE240 data into one row per measured value. For each transmitter, each
        /// probe serial number it lists is looked up among the probe entries by key. Every measured
        /// value of a matching probe gives a row that repeats the transmitter's 13 fields and the
        /// probe's 4 fields. A listed serial with no matching entry, or a transmitter listing no
        /// probes, adds no rows. Example: one transmitter listing two probes with three values each
        /// yields six rows.
        /// </summary>
        internal string CreateFileLine(EE240Transmitters transmitters, EE240Probes probes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string,EE240Transmitter> transmitter in transmitters.transmitters)
            {
                foreach (var probeSerNr in transmitter.Value.probes)
                {
                    foreach (var probe in probes.probes.Where(t => t.Key == probeSerNr))
                    {
                        foreach (var measVal in probe.Value.MeasVals)
                        {
                            sb.Append(transmitter.Key);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(transmitter.Value.name);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(transmitter.Value.alertCode);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(transmitter.Value.devType);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(transmitter.Value.voltBattery);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(transmitter.Value.voltE2Bus);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(transmitter.Value.upTime);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(transmitter.Value.rssiPct);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(transmitter.Value.rssiVal);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(transmitter.Value.ataiRetries);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(transmitter.Value.totalTxDur);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(transmitter.Value.age);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(transmitter.Value.updateIntervalSecs);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(probe.Key);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(probe.Value.AlertCode);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(probe.Value.ProbeType);
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(probe.Value.ProbeSubType);
                            sb.Append(_Settings.UsedFieldSeparator);
                            // The measurand key is converted to an integer and cast to
                            // MeasurandCodes, so the enum member name is written. A code with no
                            // matching member prints as its number.
                            sb.Append((MeasurandCodes)measVal.Key.ToInt());
                            sb.Append(_Settings.UsedFieldSeparator);
                            // Appended without the DecimalSeparator setting, unlike values in
                            // CSVLine.BuildLine, so this value uses the default formatting of its
                            // type.
                            sb.Append(measVal.Value.Value);
                            sb.Append(_Settings.UsedFieldSeparator);
                            // The timestamp is the moment the row is built, in a fixed
                            // day.month.year pattern that ignores DateFormatString. Rows from one
                            // call can differ by the time the loops take.
                            sb.Append(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
                            sb.Append(_Settings.UsedFieldSeparator);
                            sb.Append(LineSeparator);
                        }
                    }
                }
            }
            return sb.ToString();
        }
    }
}
