/*
 * Holds the CSV output options: field separator, decimal separator, date pattern and the header
 * flag. Every property is assigned through INPBase's Set, and IDataErrorInfo reports input errors
 * for data binding. An instance can be filled from the stored application settings (falling back
 * to the current culture when a stored string is empty), from the current culture or en-US via
 * CSVSetting, or by copying another instance; StoreInfo writes the values back. The stored field
 * separator may be the word TAB. The FieldSeparator setter turns it into a tab character in
 * UsedFieldSeparator, which is the value the CSV writers insert.
 */
using System;
using System.Windows;
using System.Globalization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using EEHx.Properties;
using EplusE.UI.Helpers;

namespace EEHx
{
    /*********************************************************************/
    /// <summary>
    /// Summary:
    /// A helper class that holds some settings for the building of the CSV file
    /// </summary>
    public class CSVSettings : INPBase, IDataErrorInfo
    {
        /*
         * 
         * Members
         * 
         */

        /* private members */
        private bool _FirstLineContainsFieldNames;
        private string _DecimalSeparator;
        private string _FieldSeparator;
        /// <summary>
        /// Derived from FieldSeparator only. Its setter is private and is called only from the
        /// FieldSeparator setter, so it stays null until a field separator is first assigned.
        /// </summary>
        private string _UsedFieldSeparator;
        private string _DateFormatString;


        /* public properties */
        public bool FirstLineContainsFieldNames
        {
            get { return _FirstLineContainsFieldNames; }
            set { Set(ref _FirstLineContainsFieldNames, value, "FirstLineContainsFieldNames"); }
        }

        public string DecimalSeparator
        {
            get { return _DecimalSeparator; }
            set { Set(ref _DecimalSeparator, value, "DecimalSeparator"); }
        }

        public string FieldSeparator
        {
            get { return _FieldSeparator; }
            set
            {
                // UsedFieldSeparator is updated only when Set returns true. Example: "TAB" gives a
                // tab character, while ";" is used as is.
                if (Set(ref _FieldSeparator, value, "FieldSeparator"))
                {
                    if (_FieldSeparator == "TAB") UsedFieldSeparator = "\t";
                    else UsedFieldSeparator = _FieldSeparator;
                }
            }
        }

        public string UsedFieldSeparator
        {
            get { return _UsedFieldSeparator; }
            private set { Set(ref _UsedFieldSeparator, value, "UsedFieldSeparator"); }
        }

        public string DateFormatString
        {
            get { return _DateFormatString; }
            set { Set(ref _DateFormatString, value, "DateFormatString"); }
        }

        /*
         * 
         * Methods
         * 
         */
        public void CSVSetting(bool pUseEnglish = false)
        {
            // Resets all three strings to culture defaults, using the current culture or, when
            // pUseEnglish is set, en-US. FirstLineContainsFieldNames is left unchanged.
            if (!pUseEnglish)
            {
                FieldSeparator = LocalFieldSeparator;
                DateFormatString = LocalDateFormatString;
                DecimalSeparator = LocalDecimalSeparator;
            }
            else
            {
                FieldSeparator = ENFieldSeparator;
                DateFormatString = ENDateFormatString;
                DecimalSeparator = ENDecimalSeparator;
            }
        }

        /// <summary>
        /// Shared en-US culture read by the EN getters.
        /// </summary>
        static CultureInfo ciEN_US = new CultureInfo("en-US");

        /// <summary>
        /// Builds an instance from the saved user settings. Each of the three strings falls back to
        /// the current culture's value when the stored string is null or empty. The header flag is
        /// taken exactly as stored.
        /// </summary>
        public static CSVSettings GetFromSettings()
        {
            CSVSettings csvsetting = new CSVSettings();

            if (!string.IsNullOrEmpty(Settings.Default.DecimalSeparator))
            {
                csvsetting.DecimalSeparator = Settings.Default.DecimalSeparator;
            }
            else
            {
                csvsetting.DecimalSeparator = LocalDecimalSeparator;
            }
            if (!string.IsNullOrEmpty(Settings.Default.DateFormatString))
            {
                csvsetting.DateFormatString = Settings.Default.DateFormatString;
            }
            else
            {
                csvsetting.DateFormatString = LocalDateFormatString;
            }
            if (!string.IsNullOrEmpty(Settings.Default.FieldSeparator))
            {
                csvsetting.FieldSeparator = Settings.Default.FieldSeparator;
            }
            else
            {
                csvsetting.FieldSeparator = LocalFieldSeparator;
            }

            csvsetting.FirstLineContainsFieldNames = Settings.Default.FirstLineContainsFieldNames;

            return csvsetting;
        }

        /// <summary>
        /// Copies the four editable settings. Assigning FieldSeparator rebuilds UsedFieldSeparator,
        /// so the copy derives the same value as the source.
        /// </summary>
        public static CSVSettings FromOtherInstance(CSVSettings csvs)
        {
            CSVSettings csvSetting = new CSVSettings() { DecimalSeparator = csvs.DecimalSeparator, 
                                                         DateFormatString = csvs.DateFormatString,
                                                         FieldSeparator = csvs.FieldSeparator,
                                                         FirstLineContainsFieldNames = csvs.FirstLineContainsFieldNames};
            return csvSetting;
        }

        /// <summary>
        /// Persists the raw FieldSeparator, so "TAB" is saved as the word and turned into a tab
        /// again on load. Any exception from Save is caught and ignored, and the values then stay
        /// only in the in-memory Settings.Default.
        /// </summary>
        public void StoreInfo()
        {
            Settings.Default.DecimalSeparator = DecimalSeparator;
            Settings.Default.DateFormatString = DateFormatString;
            Settings.Default.FieldSeparator = FieldSeparator;
            Settings.Default.FirstLineContainsFieldNames = FirstLineContainsFieldNames;

            try
            {
                Settings.Default.Save();
            }
            catch
            {
            }
        }

        public static string LocalDateFormatString
        {
            get
            {
                try
                {
                    // Each date separator in the culture's short date pattern is escaped with a
                    // backslash, so DateTime formatting writes that character literally instead of
                    // treating "/" as a culture placeholder. Example: M/d/yyyy becomes M\/d\/yyyy.
                    return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Replace(
                                DateTimeFormatInfo.CurrentInfo.DateSeparator,
                                "\\" + DateTimeFormatInfo.CurrentInfo.DateSeparator);
                }
                catch
                {
                    return @"dd\.MM\.yyyy";
                }
            }
        }

        public static string LocalDecimalSeparator
        {
            get
            {
                try
                {
                    // Current culture's decimal separator, or "," if reading it throws.
                    return NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                }
                catch
                {
                    return ",";
                }
            }
        }

        public static string LocalFieldSeparator
        {
            get
            {
                try
                {
                    // The current culture's list separator is used as the field separator, with
                    // ";" as the value if reading it throws.
                    return CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                }
                catch
                {
                    return ";";
                }
            }
        }

        public static string ENDateFormatString
        {
            get
            {
                try
                {
                    // Same escaping as LocalDateFormatString, applied to the fixed en-US culture.
                    // The fallbacks in this getter and the two below match what en-US produces.
                    return ciEN_US.DateTimeFormat.ShortDatePattern.Replace(
                                ciEN_US.DateTimeFormat.DateSeparator,
                                "\\" + ciEN_US.DateTimeFormat.DateSeparator);
                }
                catch
                {
                    return @"M\/d\/yyyy";
                }
            }
        }

        public static string ENDecimalSeparator
        {
            get
            {
                try
                {
                    return ciEN_US.NumberFormat.NumberDecimalSeparator;
                }
                catch
                {
                    return ".";
                }
            }
        }

        public static string ENFieldSeparator
        {
            get
            {
                try
                {
                    return ciEN_US.TextInfo.ListSeparator;
                }
                catch
                {
                    return ",";
                }
            }
        }
        #region IDataErrorInfo
        /// <summary>
        /// There is no object-level error; validation happens per property in the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Returns a message for the named property, or null when the value is valid or the name is
        /// not handled.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "DecimalSeparator":
                        // The decimal separator must be exactly one character that is not
                        // whitespace.
                        if (string.IsNullOrWhiteSpace(_DecimalSeparator) || _DecimalSeparator.Length != 1)
                        {
                            return "Enter a valid separator";
                        }
                        // The conflict is checked under both property names, so it shows on
                        // whichever field the user edits. Example: "," for both reports this
                        // message on each field. Because the raw FieldSeparator is compared, "TAB"
                        // never collides with a decimal separator.
                        if (_DecimalSeparator == _FieldSeparator)
                        {
                            return "Decimal separator and Field separator must be different";
                        }
                        break;

                    case "FieldSeparator":
                        // A field separator may be one character, including whitespace, or the
                        // token "TAB". For example, "||" is rejected.
                        if (string.IsNullOrEmpty(_FieldSeparator) || ((_FieldSeparator.Length != 1) && (_FieldSeparator != "TAB")))
                        {
                            return "Enter a valid separator";
                        }
                        if (_DecimalSeparator == _FieldSeparator)
                        {
                            return "Decimal separator and Field separator must be different";
                        }
                        break;

                    case "DateFormatString":
                        // Only blankness is checked. A pattern that DateTime formatting rejects
                        // shows up later in CSVLine.BuildLine as the text "Invalid date format".
                        if (string.IsNullOrWhiteSpace(_DateFormatString))
                        {
                            return "Enter a valid Format string";
                        }
                        break;
                }
                return null;
            }
        }
        #endregion
    }
}
