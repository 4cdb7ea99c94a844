using System;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;
using System.Diagnostics;
using EplusE;
using EplusE.UI.WPFHelpers;
using EplusE.UI.WPFControls;
using EplusE.UI.MVVM;
using EplusE.UI.MVVM.Threading;
using EEHxComm;
using Microsoft.Win32;
using System.Windows;
using EEHx.Views;

namespace EEHx.ViewModels
{
    /// <summary>
    /// MeasurementVM
    /// </summary>
    public class MeasurementVM : ViewModelBase
    {
        #region Private members

        /// <summary>
        /// Sensor Communication class
        /// </summary>
        private EEHxComm.EEHxComm _comm = null;

        /// <summary>
        /// measurement timer
        /// </summary>
        private System.Threading.Timer _timer = null;

        /// <summary>
        /// log csv settings
        /// </summary>
        private CSVSettings _Settings = null;

        /// <summary>
        /// log csv generator
        /// </summary>
        private CSVGenerator _Generator = null;

        #endregion //Private members

        #region public properties

        /// <summary>
        /// Humidity Measure Values
        /// </summary>
        public ObservableCollection<ChartMeasVal> HumidityMeasVals { get; private set; }

        /// <summary>
        /// Temperature Measure Values in Celsius
        /// </summary>
        private ObservableCollection<ChartMeasVal> _TemperatureMeasValsCelsius;

        /// <summary>
        /// Temperature Measure Values in Farenheit
        /// </summary>
        private ObservableCollection<ChartMeasVal> _TemperatureMeasValsFarenheit;

        /// <summary>
        /// Gets a command for clearing the chart
        /// </summary>
        public RelayCommand ClearChartDataCommand
        {
            get { return this._ClearChartDataCommand; }
        }

        /// <summary>
        /// ClearChartDataCommand used as field variable
        /// </summary>
        private RelayCommand _ClearChartDataCommand;

        /// <summary>
        /// MinTemp used as field variable
        /// </summary>
        private int _TempMin;

        /// <summary>
        /// Gets/Sets the minimum vlaue of chart
        /// </summary>
        public int TempMin
        {
            get { return this._TempMin; }
            set
            {
                base.Set<int>(ref this._TempMin, value, "TempMin");
            }
        }

        /// <summary>
        /// AppInfo
        /// </summary>
        private string _AppInfo = null;
        /// <summary>
        /// indicates if logging is currently active
        /// </summary>
        private bool _IsLoggingActive;
        /// <summary>
        /// Indicates when Chart Logging was started
        /// </summary>
        private DateTime _ChartLoggingStarted = DateTime.MinValue;

        /// <summary>
        /// Gets AppInfo
        /// </summary>
        public string AppInfo
        {
            get { return this._AppInfo; }
        }

        /// <summary>
        /// MaxTemp used as field variable
        /// </summary>
        private int _TempMax;

        /// <summary>
        /// Gets/Sets the maximum value of chart
        /// </summary>
        public int TempMax
        {
            get { return this._TempMax; }
            set
            {
                base.Set<int>(ref this._TempMax, value, "TempMax");
            }
        }

        /// <summary>
        /// MinHumidity used as field variable
        /// </summary>
        private int _HumidityMin;

        /// <summary>
        /// Gets/Sets the minimum Value for the Humidity Chart
        /// </summary>
        public int HumidityMin
        {
            get { return this._HumidityMin; }
            set
            {
                base.Set<int>(ref this._HumidityMin, value, "HumidityMin");
            }
        }

        /// <summary>
        /// MaxHumidity used as field variable
        /// </summary>
        private int _HumidityMax;

        /// <summary>
        /// Gets/Sets the maximum Value for the Humidity Chart
        /// </summary>
        public int HumidityMax
        {
            get { return this._HumidityMax; }
            set
            {
                base.Set<int>(ref this._HumidityMax, value, "HumidityMax");
            }
        }

        /// <summary>
        /// Temperature Axis Title
        /// </summary>
        private string _TempAxisTitle;

        /// <summary>
        /// Gets/Sets the Temperature Axis Title
        /// </summary>
        public string TempAxisTitle
        {
            get { return this._TempAxisTitle; }
            set
            {
                base.Set<string>(ref this._TempAxisTitle, value, "TempAxisTitle");
            }
        }

        /// <summary>
        /// contains the error description of the last log operation
        /// </summary>
        private string _LastLogError;

        /// <summary>
        /// Gets/Sets _LastLogError
        /// </summary>
        public string LastLogError
        {
            get { return this._LastLogError; }
            set
            {
                base.Set<string>(ref this._LastLogError, value, "LastLogError");
            }
        }

        /// <summary>
        /// contains the current sample number for logging
        /// </summary>
        private int _CurSampleNum;

        /// <summary>
        /// Gets/Sets CurSampleNum
        /// </summary>
        public int CurSampleNum
        {
            get { return this._CurSampleNum; }
            set
            {
                base.Set<int>(ref this._CurSampleNum, value, "CurSampleNum");
            }
        }

        /// <summary>
        /// HumidityValueAndUnit
        /// </summary>
        private string _HumidityValueAndUnit;

        /// <summary>
        /// Gets/Sets HumidityValueAndUnit
        /// </summary>
        public string HumidityValueAndUnit
        {
            get { return this._HumidityValueAndUnit; }
            set
            {
                base.Set<string>(ref this._HumidityValueAndUnit, value, "HumidityValueAndUnit");
            }
        }

        /// <summary>
        /// TemperatureValueAndUnit
        /// </summary>
        private string _TemperatureValueAndUnit;

        /// <summary>
        /// Gets/Sets TemperatureValueAndUnit
        /// </summary>
        public string TemperatureValueAndUnit
        {
            get { return this._TemperatureValueAndUnit; }
            set
            {
                base.Set<string>(ref this._TemperatureValueAndUnit, value, "TemperatureValueAndUnit");
            }
        }

        /// <summary>
        /// CSVPath
        /// </summary>
        private string _CSVPath;

        /// <summary>
        /// Gets/Sets CSVPath
        /// </summary>
        public string CSVPath
        {
            get { return this._CSVPath; }
            set
            {
                base.Set<string>(ref this._CSVPath, value, "CSVPath");
            }
        }

        /// <summary>
        /// start/pause/resume log command used as field variable
        /// </summary>
        private RelayCommand _StartPauseContinueLogCommand;

        /// <summary>
        /// stop log command used as field variable
        /// </summary>
        private RelayCommand _StopLogCommand;

        /// <summary>
        /// select log file command used as field variable
        /// </summary>
        private RelayCommand _SelectLogFileCommand;

        /// <summary>
        /// log settings command used as field variable
        /// </summary>
        private RelayCommand _LogSettingsCommand;

        /// <summary>
        /// Gets start log command
        /// </summary>
        public RelayCommand StartPauseContinueLogCommand
        {
            get { return this._StartPauseContinueLogCommand; }
        }

        /// <summary>
        /// Gets stop log command
        /// </summary>
        public RelayCommand StopLogCommand
        {
            get { return this._StopLogCommand; }
        }

        /// <summary>
        /// Gets select log file command
        /// </summary>
        public RelayCommand SelectLogFileCommand
        {
            get { return this._SelectLogFileCommand; }
        }

        /// <summary>
        /// Gets log settings command
        /// </summary>
        public RelayCommand LogSettingsCommand
        {
            get { return this._LogSettingsCommand; }
        }

        /// <summary>
        /// Gets connected EEHxDevice
        /// </summary>
        private EEHxDevice _EEHxDevice;

        /// <summary>
        /// Gets connected EEHxDevice
        /// </summary>
        public EEHxDevice EEHxDevice
        {
            get { return this._EEHxDevice; }
            set
            {
                base.Set<EEHxDevice>(ref this._EEHxDevice, value, "EEHxDevice");
            }
        }

        /// <summary>
        /// indicates if logging is currently paused
        /// </summary>
        private bool _IsLoggingPaused;

        /// <summary>
        /// Gets IsLoggingActive
        /// </summary>
        public bool IsLoggingActive
        {
            get { return this._IsLoggingActive; }
            set
            {
                base.Set<bool>(ref this._IsLoggingActive, value, "IsLoggingActive");
            }
        }

        /// <summary>
        /// Gets Logging pause state
        /// </summary>
        public bool IsLoggingPaused
        {
            get { return this._IsLoggingPaused; }
            set
            {
                base.Set<bool>(ref this._IsLoggingPaused, value, "IsLoggingPaused");
            }
        }

        /// <summary>
        /// indicates if Temperature is in Celcius or Farenheit
        /// </summary>
        private int _TemperatureUnitCode = -1;

        /// <summary>
        /// Gets/Sets temperature unit index
        /// </summary>
        public int TemperatureUnitCode
        {
            get { return this._TemperatureUnitCode; }
            set
            {
                if (base.Set<int>(ref this._TemperatureUnitCode, value, "TemperatureUnitCode"))
                {
                    Properties.Settings.Default.TemperatureUnitCode = value;
                    Properties.Settings.Default.Save();
                    // Switching units swaps which collection the chart binds to; both collections
                    // are filled on every sample, so no conversion of history is needed.
                    TemperatureMeasVals = (this._TemperatureUnitCode == 0 ? _TemperatureMeasValsCelsius : _TemperatureMeasValsFarenheit);
                    TempAxisTitle = (this._TemperatureUnitCode == 0 ? "Temperature [°C]" : "Temperature [°F]");
                    // With no samples yet, Last() would throw and the axis range has nothing to
                    // fit, so the readout and ranges are left until the first reading.
                    if (TemperatureMeasVals.Count > 0)
                    {
                        TemperatureValueAndUnit = (this._TemperatureUnitCode == 0 ? TemperatureMeasVals.Last().Value.ToString("0.0 °C") : TemperatureMeasVals.Last().Value.ToString("0.0 °F"));
                        this.SetTempMinMax();
                        this.ResetPlots();
                    }
                }
            }
        }

        /// <summary>
        /// AD resolution code read from sensor
        /// </summary>
        private int _ResolutionCode;

        /// <summary>
        /// Gets/Sets AD resolution code
        /// </summary>
        public int ResolutionCode
        {
            get { return this._ResolutionCode; }
            set
            {
                // Set returns true only when the code changed, so re-selecting the same resolution
                // sends nothing to the sensor.
                if (base.Set<int>(ref this._ResolutionCode, value, "ResolutionCode"))
                {
                    this.SetADResolution();
                }
            }
        }

        /// <summary>
        /// set sampling rate command used as field variable
        /// </summary>
        private RelayCommand _SetCommand;

        /// <summary>
        /// Gets set sampling rate command
        /// </summary>
        public RelayCommand SetCommand
        {
            get { return this._SetCommand; }
        }

        /// <summary>
        /// Gets/Sets internal sampling rate
        /// </summary>
        private int _InternalSamplingRate;

        /// <summary>
        /// Gets/Sets internal sampling rate
        /// </summary>
        public int InternalSamplingRate
        {
            get { return this._InternalSamplingRate; }
            set
            {
                base.Set<int>(ref this._InternalSamplingRate, value, "InternalSamplingRate");
            }
        }

        /// <summary>
        /// Gets/Sets sampling rate in seconds
        /// </summary>
        private int _SamplingRate;

        /// <summary>
        /// Gets/Sets sampling rate in seconds
        /// </summary>
        public int SamplingRate
        {
            get { return this._SamplingRate; }
            set
            {
                // Values below one second are raised to 1, so a zero or negative rate never makes
                // the timer spin.
                if (value < 1)
                    value = 1;
                if (base.Set<int>(ref this._SamplingRate, value, "SamplingRate"))
                {
                    Properties.Settings.Default.SamplingRate = this._SamplingRate;
                    Properties.Settings.Default.Save();

                    if (_timer != null)
                    {
                        lock (_timer)
                        {
                            // Without a live sensor the timer retries once a second; otherwise the
                            // rate is in seconds, e.g. 5 gives a 5000 ms one-shot delay, never
                            // below 100 ms.
                            if (EEHxDevice == null || !EEHxDevice.IsAlive)
                                _timer.Change(1000, System.Threading.Timeout.Infinite);
                            else
                                _timer.Change(Math.Max(100, this._SamplingRate * 1000), System.Threading.Timeout.Infinite);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets/Sets Temperature Measure Values
        /// </summary>
        private ObservableCollection<ChartMeasVal> _TemperatureMeasVals;

        /// <summary>
        /// Gets/Sets Temperature Measure Values
        /// </summary>
        public ObservableCollection<ChartMeasVal> TemperatureMeasVals
        {
            get { return this._TemperatureMeasVals; }
            private set
            {
                base.Set<ObservableCollection<ChartMeasVal>>(ref this._TemperatureMeasVals, value, "TemperatureMeasVals");
            }
        }

        /// <summary>
        /// Gets a command for Resetting the chart
        /// </summary>
        public RelayCommand ResetChartCommand
        {
            get { return this._ResetChartCommand; }
        }

        /// <summary>
        /// ResetChartCommand used as field variable
        /// </summary>
        private RelayCommand _ResetChartCommand;
        #endregion //public properties

        #region constructor(s)/destructor

        /// <summary>
        /// Initializes a new instance of the MeasurementVM class.
        /// </summary>
        public MeasurementVM()
            : this("MeasurementVM")
        {
        }

        /// <summary>
        /// Object for locking data fields
        /// </summary>
        private object _DataLocker = new object();
        /// <summary>
        /// Axis range offset for the temperature chart
        /// </summary>
        private int _TempOffset = 3;
        /// <summary>
        /// Axis range offset for the humidity chart
        /// </summary>
        private int _HumidityOffset = 5;
        /// <summary>
        /// Time of last log entry
        /// </summary>
        private DateTime _LastLogTime = DateTime.MinValue;
        /// <summary>
        /// contains measure entry that has been read last
        /// </summary>
        private ReadEntry _LastReadEntry = null;

        /// <summary>
        /// Initializes a new instance of the MeasurementVM class.
        /// </summary>
        /// <param name="vmName"></param>
        public MeasurementVM(string vmName)
            : base(vmName, null)
        {
            HumidityMeasVals = new ObservableCollection<ChartMeasVal>();
            this._TemperatureMeasValsCelsius = new ObservableCollection<ChartMeasVal>();
            this._TemperatureMeasValsFarenheit = new ObservableCollection<ChartMeasVal>();

            // Assigning the property rather than the field runs the setter, which binds
            // TemperatureMeasVals and the axis title; the field starts at -1 so any stored code
            // counts as a change.
            TemperatureUnitCode = Properties.Settings.Default.TemperatureUnitCode;

            // Written to the field so the setter does not touch the timer or save settings again
            // at startup.
            _SamplingRate = Properties.Settings.Default.SamplingRate;
            _InternalSamplingRate = _SamplingRate;
            this._SetCommand = new RelayCommand("Set",
                (obj) => this.HandleSet(obj),
                (obj) => this.CanSet(obj)
                );

            this._ResetChartCommand = new RelayCommand("Reset Chart",
                (obj) => this.HandleResetChart(obj),
                (obj) => this.CanResetChart(obj)
                );
            this._ClearChartDataCommand = new RelayCommand("Clear charts",
                (obj) => this.HandleClearCharts(obj),
                (obj) => this.CanClearCharts(obj)
                );

            _StartPauseContinueLogCommand = new RelayCommand("Start",
                obj => HandleSPCLog(obj),
                obj => CanSPCLog(obj)
                );
            _StopLogCommand = new RelayCommand("Stop",
                obj => HandleStopLog(obj),
                obj => CanStopLog(obj)
                );
            _SelectLogFileCommand = new RelayCommand("...",
                obj => HandleSelectLogFile(obj),
                obj => CanSelectLogFile(obj)
                );
            _LogSettingsCommand = new RelayCommand("Log settings",
                obj => HandleLogSettings(obj),
                obj => CanLogSettings(obj)
                );

            // Created stopped; it is started only by InitMeasurement and rearmed one shot at a
            // time from TimerCallback, so ticks never overlap.
            _timer = new System.Threading.Timer(TimerCallback, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            _Settings = CSVSettings.GetFromSettings();
            _Generator = new CSVGenerator(_Settings);
            // Fields are set directly, without change notification, as starting axis ranges before
            // the first sample arrives.
            _TempMin = 20;
            _TempMax = 30;
            _HumidityMin = 10;
            _HumidityMax = 50;
            this._AppInfo = EEHx.App.Instance.AppInfo;
        }

        /// <summary>
        /// CanExecute method for LogSettingsCommand
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanLogSettings(object arg)
        {
            // Log settings and the file can only change while no log is running or paused, which
            // is when the command title is "Start".
            return StartPauseContinueLogCommand.Title == "Start";
        }

        /// <summary>
        /// Handles LogSettingsCommand
        /// </summary>
        /// <param name="obj"></param>
        private void HandleLogSettings(object obj)
        {
            CSVSettings temp = EEHx.BS.StaticLocator.ShowSettingsDialog(_Settings);
            if (temp != null)
            {
                temp.StoreInfo();
                _Settings = temp;
                this._Generator.Settings = _Settings;
            }
        }

        /// <summary>
        /// CanExecute method for SelectLogFileCommand
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanSelectLogFile(object arg)
        {
            return StartPauseContinueLogCommand.Title == "Start";
        }

        /// <summary>
        /// Handles SelectLogFileCommand
        /// </summary>
        /// <param name="obj"></param>
        private void HandleSelectLogFile(object obj)
        {
            Microsoft.Win32.OpenFileDialog folderDialog = new Microsoft.Win32.OpenFileDialog();
            folderDialog.AddExtension = true;
            folderDialog.CheckPathExists = true;
            folderDialog.CheckFileExists = false;
            folderDialog.DefaultExt = "csv";
            bool? Result = folderDialog.ShowDialog();
            if (Result.HasValue && Result.Value)
            {
                this.CSVPath = folderDialog.FileName;
            }
        }

        /// <summary>
        /// CanExecute method for StopLogCommand
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanStopLog(object arg)
        {
            return this._IsLoggingActive || this._IsLoggingPaused;
        }

        /// <summary>
        /// Handles StopLogCommand
        /// </summary>
        /// <param name="obj"></param>
        private void HandleStopLog(object obj)
        {
            this.StopLogging();
        }

        /// <summary>
        /// CanExecute method for StartPauseContinueLogCommand
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private bool CanSPCLog(object arg)
        {
            // Pausing needs an active log; starting or resuming needs a live sensor. A path is
            // always required.
            return !string.IsNullOrEmpty(CSVPath) && ((this._IsLoggingActive && !this._IsLoggingPaused) || (EEHxDevice != null && EEHxDevice.IsAlive));
        }

        /// <summary>
        /// Handles StartPauseContinueLogCommand
        /// </summary>
        /// <param name="obj"></param>
        private void HandleSPCLog(object obj)
        {
            if (StartPauseContinueLogCommand.Title == "Start")
            {
                StartLogging();
            }
            else if (StartPauseContinueLogCommand.Title == "Pause")
            {
                PauseLogging();
            }
            else if (StartPauseContinueLogCommand.Title == "Resume")
            {
                ResumeLogging();
            }
        }

        /// <summary>
        /// Start accumulating log entries
        /// </summary>
        private void StartLogging()
        {
            try
            {
                CSVLine line = null;
                // A file of 10 bytes or less is treated as empty and reused without asking.
                if (File.Exists(CSVPath) && new FileInfo(CSVPath).Length > 10)
                {
                    MessageBoxResult result = MBoxManager.AskYesNoCancel("The file already contains data. Press" + Environment.NewLine +
                    "Yes ==> overwrite file (existing data will be lost)" + Environment.NewLine +
                    "No  ==> append new data (new records will be added)" + Environment.NewLine);

                    if (result == MessageBoxResult.Cancel)
                        return;
                    else if (result == MessageBoxResult.Yes)
                    {
                        //delete file, it will be overwritten
                        File.Delete(CSVPath);
                    }
                }

                string res = "";
                //create log entry of the current value before accumulating of entries starts
                lock (_timer)
                {
                    // The latest reading is written on start unless it was already logged, so the
                    // log begins with the newest sample instead of waiting a whole interval.
                    if (this._LastReadEntry != null && this._LastReadEntry.Time != this._LastLogTime)
                    {
                        //the measurement entry has not been written already. So we write it now to ensure
                        //writing of the entry with the greatest resolution to have less interpolation problems
                        line = new CSVLine(this.EEHxDevice ?? new EEHxDevice() { SerialNumber = "NF" }, this._LastReadEntry);
                    }
                }
                if (line != null)
                {
                    res = this.TryToWriteLogEntry(line);
                }

                if (!string.IsNullOrEmpty(res))
                {
                    MBoxManager.ShowError(res);
                    return;
                }

                // Flags are changed under the timer lock so a tick in progress sees either the old
                // or the new logging state, never a mix.
                lock (_timer)
                {
                    LastLogError = "";
                    this.IsLoggingActive = true;
                }
                this.StartPauseContinueLogCommand.Title = "Pause";
            }
            catch (Exception ex)
            {
                MBoxManager.ShowError("A Problem with " + Environment.NewLine + this.CSVPath + " occurred" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// pause logging
        /// </summary>
        private void PauseLogging()
        {
            lock (_timer)
            {
                // Paused keeps CurSampleNum counting, because TimerCallback increments it while
                // paused too.
                this.IsLoggingActive = false;
                this.IsLoggingPaused = true;
            }
            this.StartPauseContinueLogCommand.Title = "Resume";
        }

        /// <summary>
        /// Resume Logging from Pause
        /// </summary>
        private void ResumeLogging()
        {
            string res = "";
            CSVLine line = null;

            //create log entry of the current value before accumulating of entries starts
            lock (_timer)
            {
                // Same catch-up write as on start, so the gap left by the pause ends with the
                // freshest reading.
                if (this._LastReadEntry != null && this._LastReadEntry.Time != this._LastLogTime)
                {
                    //the measurement entry has not been written already. So we write it now to ensure
                    //writing of the entry with the greatest resolution to have less interpolation problems
                    line = new CSVLine(this.EEHxDevice ?? new EEHxDevice() { SerialNumber = "NF" }, this._LastReadEntry);
                }
            }
            if (line != null)
            {
                res = this.TryToWriteLogEntry(line);
            }

            if (!string.IsNullOrEmpty(res))
            {
                MBoxManager.ShowError(res);
                return;
            }
            lock (_timer)
            {
                LastLogError = "";
                this.IsLoggingActive = true;
                this.IsLoggingPaused = false;
            }
            this.StartPauseContinueLogCommand.Title = "Pause";
        }

        /// <summary>
        /// stop logging
        /// </summary>
        private void StopLogging()
        {
            lock (_timer)
            {
                LastLogError = "";
                // Resetting to 0 lets the next tick, which sees logging inactive, restart
                // numbering at 1.
                this.CurSampleNum = 0;
                this.IsLoggingActive = false;
                this.IsLoggingPaused = false;
            }
            this.StartPauseContinueLogCommand.Title = "Start";
        }

        /// <summary>
        /// trys to write a single log entry to current log file and logs last write time
        /// </summary>
        /// <param name="pCSVLine">CSVLine to write</param>
        /// <returns>Error description, otherwise empty</returns>
        private string TryToWriteLogEntry(CSVLine pCSVLine = null)
        {
            try
            {
                bool AddFileStart = false;
                // A header is only added to a missing or near-empty file (under 10 bytes), so
                // appending never puts a second header in the middle of a file.
                if (this._Settings.FirstLineContainsFieldNames == true)
                {
                    //when appending we look if we can add a file start
                    if (!File.Exists(this.CSVPath) || new FileInfo(this.CSVPath).Length < 10)
                    {
                        AddFileStart = true;
                    }
                }

                string CSVEntry = "";
                if (AddFileStart)
                {
                    CSVEntry = this._Generator.CreateFileStart();
                }
                CSVEntry += (this._Generator.CreateFileLine(pCSVLine));
                // If the generator yields nothing, the file is not opened and the last log time is
                // not moved.
                if (string.IsNullOrEmpty(CSVEntry))
                {
                    return "";
                }
                using (FileStream OutputFile = new FileStream(this.CSVPath, FileMode.Append, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(OutputFile))
                    {
                        sw.Write(CSVEntry);
                        // Recording the time lets start and resume skip a reading that was already
                        // written.
                        this._LastLogTime = pCSVLine.Time;
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                //there was an error during write
                return "Error writing log: " + ex.Message;
            }
        }

        /// <summary>
        /// Sets AD resolution at sensor based on selected user input
        /// </summary>
        private void SetADResolution()
        {
            lock (_timer)
            {
                // During shutdown or after TerminateMeasurement set _comm to null, nothing is sent
                // to the sensor.
                if (AppHelper.IsShuttingDown() || _comm == null)
                    return;

                // A lost sensor is scanned for again before use, so a resolution change can also
                // reconnect it.
                if (EEHxDevice == null || !EEHxDevice.IsAlive)
                {
                    _comm.Open();
                    EEHxDevice = _comm.Scan();
                }

                //check if EEHxDevice is available
                if (EEHxDevice != null && EEHxDevice.IsAlive)
                {
                    try
                    {
                        _comm.SetSensorResolution(EEHxDevice, (byte)this._ResolutionCode);
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// reads AD resolution from sensor and modifies ADResolution control variable
        /// </summary>
        private void ReadADResolution()
        {
            //define thread safety
            lock (_timer)
            {
                if (AppHelper.IsShuttingDown() || _comm == null)
                    return;

                if (EEHxDevice == null || !EEHxDevice.IsAlive)
                {
                    _comm.Open();
                    EEHxDevice = _comm.Scan();
                }

                //check if EEHxDevice is available
                if (EEHxDevice != null && EEHxDevice.IsAlive)
                {
                    try
                    {
                        byte bErg = _comm.GetSensorResolution(EEHxDevice);
                        // 255 is treated as a failed read, and the stored code is left as it was.
                        if (bErg != 255)
                        {
                            // The field is set and notified on the UI thread and not through the
                            // setter, so the value read back is not written to the sensor again.
                            BaseApp.CheckBeginInvokeOnUI(() =>
                            {
                                this._ResolutionCode = bErg;
                                this.NotifyPropertyChanged("ResolutionCode");
                            });
                        }
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// inits measurement, starts timer
        /// </summary>
        private void InitMeasurement()
        {
            // Any earlier connection is closed first so a repeated load does not leave two port
            // handles open.
            TerminateMeasurement();
            try
            {
                _comm = new EEHxComm.EEHxComm();
                this._comm.Open();
                EEHxDevice = _comm.Scan();

                this.ReadADResolution();

                // Chart x values count seconds from this moment.
                this._ChartLoggingStarted = DateTime.Now;
                // Zero delay takes the first reading at once; later ticks rearm themselves.
                this._timer.Change(0, System.Threading.Timeout.Infinite);
            }
            catch
            {
                TerminateMeasurement();
            }
        }

        /// <summary>
        /// terminates measurement, stops timer
        /// </summary>
        public void TerminateMeasurement()
        {
            // Taking the lock waits for a running tick to finish before the port is closed
            // underneath it, and a tick waiting for the lock then finds no port.
            lock (_timer)
            {
                _timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

                //check if _comm is already initialized
                if (_comm == null)
                    return;

                try
                {
                    _comm.Close();
                    _comm.Dispose();
                }
                catch { }
                _comm = null;
                // Cleared after the timer is stopped; a later InitMeasurement sets it again.
                this._ChartLoggingStarted = DateTime.MinValue;
            }
        }

        /// <summary>
        /// method called by cyclic timer, a new value will be added
        /// </summary>
        /// <param name="state"></param>
        private void TimerCallback(object state)
        {
            lock (_timer)
            {
                // _comm is null after termination; a tick queued before the stop returns here
                // without touching the port.
                if (AppHelper.IsShuttingDown() || this._comm == null)
                    return;

                long ElapsedMilliseconds = 0;

                try
                {
                    if (EEHxDevice == null || !EEHxDevice.IsAlive)
                    {
                        _comm.Open();
                        EEHxDevice = _comm.Scan();

                        //RH-Chart only contains data from one sensor, so on reconnect clear it
                        EplusE.UI.WPFHelpers.BaseApp.CheckBeginInvokeOnUI(() =>
                        {
                            HumidityMeasVals.Clear();
                            _TemperatureMeasValsCelsius.Clear();
                            _TemperatureMeasValsFarenheit.Clear();
                        });
                    }

                    //check if EEHxDevice is available
                    if (EEHxDevice != null && EEHxDevice.IsAlive)
                    {
                        Stopwatch sw = Stopwatch.StartNew();
                        this.ReadADResolution();

                        DateTime TimeOfRead = DateTime.Now;
                        // Rounded to whole seconds: 2.6 s elapsed gives (2600 + 500) / 1000 = 3.
                        long RelativeSeconds = (long)(((TimeOfRead - _ChartLoggingStarted).TotalMilliseconds + 500) / 1000); //add 500ms and divide to round to full second

                        double Humidity = _comm.GetHumidity(EEHxDevice);
                        double TempC = _comm.GetTemperature(EEHxDevice);
                        double TempF = TempC * 1.8 + 32;

                        //check if sensor is still alive
                        if (!EEHxDevice.IsAlive)
                        {
                            //sensor is not alive, close sensor so reconnect is possible
                            _comm.Close();
                            //clear device
                            EEHxDevice = null;
                        }

                        //store last reading
                        if (this._IsLoggingActive || this._IsLoggingPaused)
                        {
                            // While logging or paused the sample number keeps rising; otherwise it
                            // stays at 1.
                            this.CurSampleNum++;
                        }
                        else
                        {
                            this.CurSampleNum = 1;
                        }
                        this._LastReadEntry = new ReadEntry(this.CurSampleNum, TimeOfRead, Humidity, TempC);

                        if (this._IsLoggingActive)
                        {
                            this.LastLogError = this.TryToWriteLogEntry(new CSVLine(EEHxDevice ?? new EEHxDevice() { SerialNumber = "NF" }, this._LastReadEntry));
                        }
                        // A NaN humidity is shown without a unit; it is also kept off the chart.
                        if (double.IsNaN(Humidity))
                        {
                            HumidityValueAndUnit = Humidity.ToString("0.0");
                        }
                        else
                        {
                            HumidityValueAndUnit = Humidity.ToString("0.0") + " %rH";
                        }
                        TemperatureValueAndUnit = (this._TemperatureUnitCode == 0 ? TempC.ToString("0.0 °C") : TempF.ToString("0.0 °F"));

                        //add value to chart
                        EplusE.UI.WPFHelpers.BaseApp.CheckBeginInvokeOnUI(() =>
                        {
                            AddMeasurementValue(RelativeSeconds, TempC, TempF, Humidity);
                        });

                        sw.Stop();
                        ElapsedMilliseconds = sw.ElapsedMilliseconds;
                    }
                }
                catch { }

                //adjust next call to ensure same interval on each tick
                try
                {
                    // The interval subtracts the time this tick took, so with a 2 s rate and a 300
                    // ms read the next delay is 1700 ms, never below 100 ms.
                    if (EEHxDevice == null || !EEHxDevice.IsAlive)
                    {
                        _timer.Change(1000, System.Threading.Timeout.Infinite);
                    }
                    else
                    {
                        _timer.Change(
                            Math.Max((long)100, this._SamplingRate * 1000 - ElapsedMilliseconds),
                            System.Threading.Timeout.Infinite);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// adds a value to chart collections, delete first value if necessary, recalculate ranges of axes
        /// </summary>
        /// <param name="pRelativeSeconds"></param>
        /// <param name="pTempC"></param>
        /// <param name="pTempF"></param>
        /// <param name="pRelativeHumidity"></param>
        private void AddMeasurementValue(long pRelativeSeconds, double pTempC, double pTempF, double pRelativeHumidity)
        {
            lock (_DataLocker)
            {
                //ignore "Not a Number" tests
                if (double.IsNaN(pRelativeHumidity) || double.IsNaN(pTempC) || double.IsNaN(pTempC))
                    return;

                // Humidity drops its oldest point at 200 entries, while the temperature lists drop
                // theirs only above 200, so they hold up to 201.
                if (HumidityMeasVals.Count >= 200)//just store more or less 200 datapoints and delete first value
                    HumidityMeasVals.RemoveAt(0);

                HumidityMeasVals.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pRelativeHumidity });

                double HMax = HumidityMeasVals.Select((a) => { return a.Value; }).Max();
                double HMin = HumidityMeasVals.Select((a) => { return a.Value; }).Min();
                // The axis spans the data plus a margin, e.g. values 40.2 to 45.7 with offset 5
                // give 35 to 51.
                this.HumidityMax = (int)Math.Round(HMax + this._HumidityOffset, 0);
                this.HumidityMin = (int)Math.Round(HMin - this._HumidityOffset, 0);

                if (_TemperatureMeasValsCelsius.Count > 200)//just store more or less 200 datapoints and delete first value
                    _TemperatureMeasValsCelsius.RemoveAt(0);
                _TemperatureMeasValsCelsius.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pTempC });

                if (_TemperatureMeasValsFarenheit.Count > 200)//just store more or less 200 datapoints and delete first value
                    _TemperatureMeasValsFarenheit.RemoveAt(0);
                _TemperatureMeasValsFarenheit.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pTempF });

                this.SetTempMinMax();
            }
        }

        /// <summary>
        /// CanExecute Method for set sampling rate command
        /// </summary>
        /// <param name="arg">not used</param>
        /// <returns>true if executable</returns>
        private bool CanSet(object arg)
        {
            // The rate must be from 1 to 3600 seconds, and the view must pass validation, before
            // it is applied.
            return (TheView != null) && TheView.IsValid() && (_InternalSamplingRate > 0)
                                    && (_InternalSamplingRate <= 3600);
        }

        /// <summary>
        /// Handle method for set sampling rate command
        /// </summary>
        /// <param name="obj">not used</param>
        private void HandleSet(object obj)
        {
            this.SamplingRate = _InternalSamplingRate;
        }

        /// <summary>
        /// CanExecute method for clear charts command
        /// </summary>
        /// <param name="arg">not used</param>
        /// <returns>always true for now</returns>
        private bool CanClearCharts(object arg)
        {
            return true;
        }

        /// <summary>
        /// HandlerMethod for ClearChartCommand
        /// </summary>
        /// <param name="obj">not used</param>
        private void HandleClearCharts(object obj)
        {
            lock (this._DataLocker)
            {
                // Resetting the start time makes the cleared charts count again from zero seconds.
                this._ChartLoggingStarted = DateTime.Now;
                this._TemperatureMeasValsCelsius.Clear();
                this._TemperatureMeasValsFarenheit.Clear();
                HumidityMeasVals.Clear();
                this.ResetPlots();
            }
        }

        /// <summary>
        /// CanExecute method for ResetChartCommand
        /// </summary>
        /// <param name="obj">instance of plot in view</param>
        /// <returns>true if executable</returns>
        private bool CanResetChart(object obj)
        {
            return true;
        }

        /// <summary>
        /// Handle method for ResetChartCommand
        /// </summary>
        /// <param name="obj">instance of plot in view</param>
        private void HandleResetChart(object obj)
        {
            OxyPlot.Wpf.Plot myPlot = obj as OxyPlot.Wpf.Plot;
            if (myPlot == null)
                return;
            myPlot.ResetAllAxes();
            myPlot.InvalidatePlot(false);
        }

        /// <summary>
        /// OnViewLoading
        /// </summary>
        public override void OnViewLoading()
        {
            Trace.TraceInformation("MeasurementVM - OnViewLoading()");
            base.OnViewLoading();
            DispatcherHelper.RunAsync(() =>
            {
                this.InitMeasurement();

            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// OnViewLoaded
        /// </summary>
        public override void OnViewLoaded()
        {
            Trace.TraceInformation("MeasurementVM - OnViewLoaded()");
            base.OnViewLoaded();
        }

        /// <summary>
        /// Asks user if app may be closed. Does some cleanups as well.
        /// </summary>
        /// <returns> true if app can exit</returns>
        public bool AskClosing()
        {
            // Closing while paused does not ask, only while actively logging.
            if (_IsLoggingActive &&
                EplusE.UI.WPFHelpers.MBoxManager.AskYesNo("Logging is active" + Environment.NewLine +
                    "Exiting the application will stop logging", "Really quit application?") == false)
                return false;

            // Stops the timer and releases the port before the app exits.
            TerminateMeasurement();

            return true;
        }

        /// <summary>
        /// SetTempMin/MaxValue
        /// </summary>
        private void SetTempMinMax()
        {
            // Empty on startup and after a clear; Max and Min would throw on an empty sequence.
            if (this._TemperatureMeasVals.Count == 0)
                return;
            double TMax = _TemperatureMeasVals.Select((a) => { return a.Value; }).Max();
            double TMin = _TemperatureMeasVals.Select((a) => { return a.Value; }).Min();
            // Same margin rule as humidity with offset 3, e.g. 21.4 to 23.8 gives 18 to 27.
            this.TempMax = (int)Math.Round(TMax + this._TempOffset, 0);
            this.TempMin = (int)Math.Round(TMin - this._TempOffset, 0);
        }

        /// <summary>
        /// calls reset for temp & humidity plots
        /// </summary>
        private void ResetPlots()
        {
            // Does nothing if no view is attached or it is not a MeasurementView.
            MeasurementView myView = this.TheView as MeasurementView;
            if (myView != null)
            {
                myView.ResetPlots();
            }
        }

        #endregion //constructor/destructor
    }
}
