/*
 * Checks CSVSettings validation, which reports each field's error through a string indexer. Also
 * checks the SettingsDVM dialog logic, which previews a sample log for a device and edits its own
 * copy of the settings. Finally checks storing settings with StoreInfo and reading them back with
 * GetFromSettings.
 */
using EEHx;
using EEHx.ViewModels;
using EEHxComm;
using Xunit;

namespace EEHx.Tests
{
    /// <summary>
    /// The log settings: their validation, the settings dialog's logic and saving them.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Fixed valid values replace the stored ones, so each test starts from settings that pass
        /// validation.
        /// </summary>
        private static CSVSettings NewSettings()
        {
            CSVSettings settings = CSVSettings.GetFromSettings();
            settings.FieldSeparator = ";";
            settings.DecimalSeparator = ".";
            settings.DateFormatString = "yyyy-MM-dd";
            settings.FirstLineContainsFieldNames = true;
            return settings;
        }

        [Fact]
        public void DialogPreviewsTheDevicesColumnsAndAPresetChangesOnlyTheDialogsCopy()
        {
            CSVSettings settings = NewSettings();
            EEHxDevice device = new EEHxDevice() { Type = EEHxType.EEH310, TypeForDisplay = "EEH310", SerialNumber = "310", RHAvailable = true };
            SettingsDVM dvm = new SettingsDVM("Log Settings", "Change Log settings");

            // The preview uses the device's columns, so an EEH310 sample includes Relative
            // Humidity.
            dvm.InitForDialog(settings, device);

            Assert.StartsWith("Sample;DeviceType;SerialNumber;Date;Time;Relative Humidity;", dvm.CSVSample);
            Assert.Contains(";\"EEH310\";\"310\";", dvm.CSVSample);

            // The TAB preset changes only the dialog's copy. The sample is rebuilt with a real tab
            // character while the caller's settings keep ";".
            dvm.SetTabCommand.Execute(null);

            Assert.Equal("TAB", dvm.Settings.FieldSeparator);
            Assert.StartsWith("Sample\tDeviceType\tSerialNumber\t", dvm.CSVSample);
            Assert.Equal(";", settings.FieldSeparator);
        }

        [Fact]
        public void DialogWithoutDeviceShowsTheCommonColumns()
        {
            SettingsDVM dvm = new SettingsDVM("Log Settings");

            // Without a device, the preview shows only the common columns and the two temperature
            // columns.
            dvm.InitForDialog(NewSettings(), null);

            Assert.StartsWith("Sample;DeviceType;SerialNumber;Date;Time;Temperature [deg C];Temperature [deg F]\r\n", dvm.CSVSample);
        }

        [Fact]
        public void SettingsReportEachInvalidField()
        {
            CSVSettings settings = NewSettings();
            // The indexer returns null for a valid field and an error text otherwise.
            Assert.Null(settings["FieldSeparator"]);
            Assert.Null(settings["DecimalSeparator"]);
            Assert.Null(settings["DateFormatString"]);

            // An empty field separator, ",," as decimal separator and a blank format string are
            // each rejected.
            settings.FieldSeparator = "";
            settings.DecimalSeparator = ",,";
            settings.DateFormatString = " ";
            Assert.Equal("Enter a valid separator", settings["FieldSeparator"]);
            Assert.Equal("Enter a valid separator", settings["DecimalSeparator"]);
            Assert.Equal("Enter a valid Format string", settings["DateFormatString"]);

            // Equal separators are reported on both fields, not only on the one set last.
            settings.FieldSeparator = ".";
            settings.DecimalSeparator = ".";
            Assert.Equal("Decimal separator and Field separator must be different", settings["FieldSeparator"]);
            Assert.Equal("Decimal separator and Field separator must be different", settings["DecimalSeparator"]);

            // "TAB" passes as a field separator, and UsedFieldSeparator turns it into the tab
            // character.
            settings.FieldSeparator = "TAB";
            Assert.Null(settings["FieldSeparator"]);
            Assert.Equal("\t", settings.UsedFieldSeparator);
        }

        [Fact]
        public void StoredSettingsAreReadBack()
        {
            // Values saved by an earlier run would hide a value that is not stored.
            EEHx.Properties.Settings.Default.Reset();
            // These stored values differ from those NewSettings uses, and the header flag is off.
            CSVSettings settings = new CSVSettings() { FieldSeparator = "|", DecimalSeparator = ",", DateFormatString = "dd.MM.yy", FirstLineContainsFieldNames = false };

            settings.StoreInfo();
            CSVSettings stored = CSVSettings.GetFromSettings();

            Assert.Equal("|", stored.FieldSeparator);
            Assert.Equal(",", stored.DecimalSeparator);
            Assert.Equal("dd.MM.yy", stored.DateFormatString);
            Assert.False(stored.FirstLineContainsFieldNames);
        }
    }
}
