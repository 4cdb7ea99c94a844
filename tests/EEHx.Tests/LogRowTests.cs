/*
 * Checks the text CSVGenerator writes for a log: the header from CreateFileStart and the rows from
 * CreateFileLine, for an EE895 and an EEH310 device, for the empty cases, for a date format that
 * throws and for an EE240 transmitter with its probes. Most tests feed one sample reading, so each
 * expected cell traces back to one constructor argument.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using EEHx;
using EEHxComm;
using Xunit;

namespace EEHx.Tests
{
    /// <summary>
    /// The log file's header and rows, built as MeasurementVM builds them.
    /// </summary>
    public class LogRowTests
    {
        /// <summary>
        /// The 340 milliseconds appear as .34 in the Time cell, so the time column keeps hundredths
        /// of a second.
        /// </summary>
        private static readonly DateTime SampleTime = new DateTime(2026, 12, 14, 10, 11, 12, 340);

        /// <summary>
        /// Starts from the stored settings and overwrites the separators and the date format, so
        /// the expected strings don't depend on what a user saved. The flag decides whether
        /// CreateFileStart writes a header line.
        /// </summary>
        private static CSVGenerator NewGenerator(bool firstLineContainsFieldNames)
        {
            CSVSettings settings = CSVSettings.GetFromSettings();
            settings.FieldSeparator = ";";
            settings.DecimalSeparator = ".";
            settings.DateFormatString = "yyyy-MM-dd";
            settings.FirstLineContainsFieldNames = firstLineContainsFieldNames;
            return new CSVGenerator(settings);
        }

        private static ReadEntry NewReadEntry()
        {
            // Going by the assertions below, the values after the time are humidity 45.5,
            // temperature 22.25 °C, 72.05 °F and 295.4 K, pressure 1013.25 mbar and 14.7 psi, CO2
            // mean 600.5 and raw 598.25, and dew point 10.5 °C, 50.9 °F and 283.65 K. Numeric
            // cells get two decimals, so 295.4 is written as 295.40.
            return new ReadEntry(7, SampleTime, 45.5, 22.25, 72.05, 295.4, 1013.25, 14.7, 600.5, 598.25, 10.5, 50.9, 283.65);
        }

        [Fact]
        public void EE895HeaderAndRowHaveKelvinPressureAndCO2ButNoHumidity()
        {
            EEHxComm.EEHxComm comm = new EEHxComm.EEHxComm();
            comm.Open();
            EEHxDevice device = comm.Scan();
            CSVGenerator generator = NewGenerator(true);

            string content = generator.CreateFileStart(device) + generator.CreateFileLine(new CSVLine(device, NewReadEntry()));

            // The header and the row each end in CRLF, so the split yields a third, empty part.
            string[] lines = content.Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal(3, lines.Length);
            Assert.Equal(new[] { "Sample", "DeviceType", "SerialNumber", "Date", "Time", "Temperature [deg C]", "Temperature [deg F]",
                                 "Temperature [K]", "Pressure [mbar]", "Pressure [psi]", "CO2 mean [ppm]", "CO2 raw [ppm]" },
                         lines[0].Split(';'));
            // Device type and serial number are quoted and numbers are not. No humidity or dew
            // point cell appears for this device.
            Assert.Equal(new[] { "7", "\"EE895\"", "\"" + device.SerialNumber + "\"", "2026-12-14", "10:11:12.34", "22.25", "72.05",
                                 "295.40", "1013.25", "14.70", "600.50", "598.25" },
                         lines[1].Split(';'));
            Assert.Equal("", lines[2]);
        }

        [Fact]
        public void EEH310HeaderAndRowHaveHumidityKelvinAndDewPoint()
        {
            // RHAvailable adds the Relative Humidity column right after Time.
            EEHxDevice device = new EEHxDevice() { Type = EEHxType.EEH310, TypeForDisplay = "EEH310", SerialNumber = "310", RHAvailable = true };
            CSVGenerator generator = NewGenerator(true);

            Assert.Equal("Sample;DeviceType;SerialNumber;Date;Time;Relative Humidity;Temperature [deg C];Temperature [deg F];"
                         + "Temperature [K];Dewpoint [deg C];Dewpoint [deg F];Dewpoint [K]\r\n",
                         generator.CreateFileStart(device));
            Assert.Equal("7;\"EEH310\";\"310\";2026-12-14;10:11:12.34;45.50;22.25;72.05;295.40;10.50;50.90;283.65\r\n",
                         generator.CreateFileLine(new CSVLine(device, NewReadEntry())));
        }

        [Fact]
        public void NoHeaderWithoutFieldNamesAndNoRowWithoutLine()
        {
            CSVGenerator generator = NewGenerator(false);

            // With FirstLineContainsFieldNames off, the header is empty, and a null line gives an
            // empty row rather than an error.
            Assert.Equal("", generator.CreateFileStart(new EEHxDevice() { Type = EEHxType.EE895 }));
            Assert.Equal("", generator.CreateFileLine(null));
        }

        [Fact]
        public void DateFormatThatThrowsGivesInvalidDateFormatCell()
        {
            CSVGenerator generator = NewGenerator(false);
            // The generator reads its Settings when it writes, so a change after construction
            // still counts. "{" makes date formatting throw; that cell becomes a text message and
            // the Time cell is still written.
            generator.Settings.DateFormatString = "{";

            string[] cells = generator.CreateFileLine(new CSVLine(new EEHxDevice(), NewReadEntry())).Split(';');

            Assert.Equal("Invalid date format", cells[3]);
            Assert.Equal("10:11:12.34", cells[4]);
        }

        [Fact]
        public void EE240RowsRepeatTransmitterAndProbeForEachValueOfAKnownProbe()
        {
            // EE240 cells such as 3.5 and 21.5 carry no fixed two decimals, and the invariant
            // culture makes them print with a dot.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            EE240Transmitters transmitters = new EE240Transmitters();
            // Only P1 has a probe entry, so P9 produces no rows. P1's two measured values give two
            // rows plus a trailing empty part.
            transmitters.transmitters.Add("T1", new EE240Transmitter()
            {
                name = "Room", devType = "EE244", voltBattery = 3.5, voltE2Bus = 5, upTime = 100, rssiPct = 80,
                rssiVal = -50, ataiRetries = 1, totalTxDur = 10, age = 2, updateIntervalSecs = 15,
                probes = new List<string>() { "P1", "P9" }
            });
            EE240Probes probes = new EE240Probes();
            EE240Probe probe = new EE240Probe() { AlertCode = 0, ProbeType = "HTP", ProbeSubType = "1" };
            // Measured values are keyed by their measurand code's number as text, and the row
            // shows the measurand's name instead.
            probe.MeasVals.Add(((int)MeasurandCodes.Temperature).ToString(), new EE240MeasVal() { Value = 21.5 });
            probe.MeasVals.Add(((int)MeasurandCodes.CO2).ToString(), new EE240MeasVal() { Value = 700 });
            probes.probes.Add("P1", probe);
            CSVGenerator generator = NewGenerator(true);

            string[] header = generator.CreateFileStart(transmitters, probes).Split(';');
            string[] rows = generator.CreateFileLine(transmitters, probes).Split(new[] { "\r\n" }, StringSplitOptions.None);

            // Twenty-one parts means the header ends with a separator before its CRLF. Index 18
            // holds the value column.
            Assert.Equal(21, header.Length);
            Assert.Equal("Transmitter-SerialNr", header[0]);
            Assert.Equal("Messwert", header[18]);
            Assert.Equal("\r\n", header[20]);
            Assert.Equal(3, rows.Length);
            string[] cells = rows[0].Split(';');
            Assert.Equal(new[] { "T1", "Room", "0", "EE244", "3.5", "5", "100", "80", "-50", "1", "10", "2", "15",
                                 "P1", "0", "HTP", "1", "Temperature", "21.5" },
                         new ArraySegment<string>(cells, 0, 19));
            Assert.Equal(new[] { "T1", "P1", "CO2", "700" }, new[] { rows[1].Split(';')[0], rows[1].Split(';')[13], rows[1].Split(';')[17], rows[1].Split(';')[18] });
            Assert.Equal("", rows[2]);
        }
    }
}
