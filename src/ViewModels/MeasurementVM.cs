/*
 * Drives the measurement screen. It picks one connection path: the "EEHx" entry, a serial port,
 * the "EEH310" entry, or an EE240 reached by network address. It opens that path through EEHxComm
 * and polls the connected sensor from a one-shot timer that re-arms itself after each tick. Each
 * tick formats the readings for display, appends points to capped chart collections on the UI
 * thread and, while logging is active, appends a CSV line to the chosen file; for an EE240 it
 * instead fills one OxyPlot model per measurand with per-transmitter and per-probe lines. The
 * timer object is also the lock that most device calls from setters and commands share with the
 * tick, while a separate lock guards the chart collections. InitMeasurement must run before ticks
 * do anything, and TerminateMeasurement stops the timer and releases the connection.
 */
using EEHx.Properties;
using EEHx.Views;
using EEHxComm;
using EplusE;
using EplusE.UI.MVVM;
using EplusE.UI.MVVM.Threading;
using EplusE.UI.WPFHelpers;
using Microsoft.Win32;
using NLog;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using StringHelper = EplusE.StringHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows;
using WPFCustomMessageBox;

namespace EEHx.ViewModels
{
    /// <summary>
    /// The timer callback updates many of these properties from a thread-pool thread, and most
    /// setters that talk to the device take the _timer lock, so they wait for a running tick to
    /// finish.
    /// </summary>
    public class MeasurementVM : ViewModelBase
    {
        #region Datasources for Plotting
        /// <summary>
        /// Humidity history bound to the chart; it has no unit variants, so this one collection
        /// serves display and axis range, capped at 200 points by AddMeasurementValue.
        /// </summary>
        public ObservableCollection<ChartMeasVal> HumidityMeasVals { get; private set; }
        /// <summary>
        /// Lock for the chart collections, taken by AddMeasurementValue and HandleClearCharts,
        /// which both run on the UI thread; it is separate from _timer, so taking it does not wait
        /// for the device lock held during a tick.
        /// </summary>
        private object _DataLocker = new object();
        #endregion

        #region Declaration of Generall 

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Connection for the current session; InitMeasurement creates it and TerminateMeasurement
        /// disposes it and sets it to null, which is how the tick and the resolution methods detect
        /// that no session is open.
        /// </summary>
        private EEHxComm.EEHxComm _comm;
        /// <summary>
        /// Created stopped and re-armed by each tick with a single due time, so ticks never
        /// overlap. The same object is the lock for device access; Monitor locks are re-entrant, so
        /// nested lock(_timer) calls on one thread do not deadlock.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// Set when the interface changes; the next AddMeasurementValue clears all chart data
        /// before adding its point, so readings from the old and the new session are not mixed on
        /// one chart.
        /// </summary>
        private bool _shouldClearCharts;
        private CSVSettings _Settings;
        private CSVGenerator _Generator;
        /// <summary>
        /// Most recent non-EE240 reading, kept so that starting or resuming a log can write it at
        /// once through CreateCSVLine.
        /// </summary>
        private ReadEntry _LastReadEntry;
        /// <summary>
        /// True while an EEH310 is in mode 16 or 17, where each tick triggers one single-shot
        /// reading instead of reading the running periodic values.
        /// </summary>
        private bool _IsSingleShotMeasurement;

        /// <summary>
        /// Margins added above the largest and below the smallest plotted value when axis bounds
        /// are recomputed; e.g. temperatures 21.4 to 23.8 with offset 3 give an axis from 18 to 27.
        /// </summary>
        private int _TempOffset = 3;
        private int _DewPointOffset = 1;
        private int _HumidityOffset = 5;
        private int _CO2Offset = 50;
        private int _PressureOffset = 5;

        /// <summary>
        /// Origin for chart x values in seconds; reset when a session starts, the charts are
        /// cleared or the IP changes, and set to MinValue when the session ends.
        /// </summary>
        private DateTime _ChartLoggingStarted = DateTime.MinValue;
        /// <summary>
        /// Time of the last reading written to the log; StartLogging and ResumeLogging compare it
        /// with _LastReadEntry.Time so the same reading is not written twice.
        /// </summary>
        private DateTime _LastLogTime = DateTime.MinValue;
        #endregion

        #region Declaration for EE240 Viewmodel

        /// <summary>
        /// EE240 declaration
        /// </summary>
        private string _IP;                // IP
        private EEHxComm.EE240BaseStation _baseStation;
        private EEHxComm.EE240Transmitters _transmitters;
        private EEHxComm.EE240Probes _probes;
        /// <summary>
        /// Temperature history per unit; every sample is added to all three, so switching
        /// TemperatureUnitCode only changes which one TemperatureMeasVals points to, and the chart
        /// keeps its full history.
        /// </summary>
        private ObservableCollection<ChartMeasVal> _TemperatureMeasValsCelsius;
        private ObservableCollection<ChartMeasVal> _TemperatureMeasValsFahrenheit;
        private ObservableCollection<ChartMeasVal> _TemperatureMeasValsKelvin;
        public ObservableCollection<ChartMeasVal> _PressureMeasValsMbar;
        public ObservableCollection<ChartMeasVal> _PressureMeasValsPsi;
        private ObservableCollection<ChartMeasVal> _DewPointMeasValsCelsius;
        private ObservableCollection<ChartMeasVal> _DewPointMeasValsFahrenheit;
        private ObservableCollection<ChartMeasVal> _DewPointMeasValsKelvin;
        /// <summary>
        /// EE240 plot models: one per measurand found on any probe, plus the battery and RSSI plots
        /// while transmitter data is shown; null after ClearPlotModels until CreatePlots builds a
        /// new set.
        /// </summary>
        private ObservableCollection<PlotModel> _ListofPlots;
        /// <summary>
        /// Filtered and raw CO2 histories are kept apart but share one axis, whose range
        /// AddMeasurementValue computes over both.
        /// </summary>
        public ObservableCollection<ChartMeasVal> CO2MeasValsRaw { get; private set; }
        public ObservableCollection<ChartMeasVal> CO2MeasValsMean { get; private set; }
        public ObservableCollection<PlotModel> ListofPlots
        {
            get { return _ListofPlots; }
            set { Set(ref _ListofPlots, value); }
        }



        public EE240BaseStation baseStation
        {
            get { return _baseStation; }
            set { Set(ref _baseStation, value); }
        }
        public EE240Transmitters transmitters
        {
            get { return _transmitters; }
            set { Set(ref _transmitters, value); }
        }
        public EE240Probes probes
        {
            get { return _probes; }
            set { Set(ref _probes, value); }
        }

        private bool _VisualizeTransmitterData = true;
        /// <summary>
        /// Switching the transmitter plots rebuilds the whole EE240 plot set, but only while an
        /// EE240 base station is connected.
        /// </summary>
        public bool VisualizeTransmitterData
        {
            get { return _VisualizeTransmitterData; }
            set
            {
                Set(ref _VisualizeTransmitterData, value);
                // The rebuild needs an open session with an EE240; for other devices only the flag
                // is stored, and it is read the next time plots are built.
                if (_comm != null && EEHxDevice != null && EEHxDevice.Type == EEHxType.EE240)
                {
                    // Order matters: the plots must exist before CreateLinesinPlotModels looks
                    // them up by title, and fresh lists are fetched because ClearPlotModels
                    // empties the transmitter dictionary.
                    ClearPlotModels();
                    baseStation = this._comm.GetBaseStation(EEHxDevice.IP_Address);
                    transmitters = this._comm.GetTransmitters(EEHxDevice.IP_Address);
                    probes = this._comm.GetProbes(EEHxDevice.IP_Address);
                    CreatePlots(probes);
                    CreateLinesinPlotModels(transmitters, probes);
                    RedrawPlots();
                }
            }
        }

        private RelayCommand _ClearChartDataCommand;
        public RelayCommand ClearChartDataCommand
        {
            get { return _ClearChartDataCommand; }
        }


        /// <summary>
        /// Read once from the running application in the constructor; with no setter and no other
        /// assignment, it stays fixed afterwards.
        /// </summary>
        private string _AppInfo;
        public string AppInfo
        {
            get
            {
                return _AppInfo;
            }
        }

        private string _TempValueFormat;
        public string TempValueFormat
        {
            get { return _TempValueFormat; }
            set { Set(ref _TempValueFormat, value); }
        }
        private string _DewPointValueFormat;
        public string DewPointValueFormat
        {
            get { return _DewPointValueFormat; }
            set { Set(ref _DewPointValueFormat, value); }
        }
        private string _HumidityValueFormat;
        public string HumidityValueFormat
        {
            get { return _HumidityValueFormat; }
            set { Set(ref _HumidityValueFormat, value); }
        }
        private string _CO2ValueFormat;
        public string CO2ValueFormat
        {
            get { return _CO2ValueFormat; }
            set { Set(ref _CO2ValueFormat, value); }
        }
        private string _PressureValueFormat;
        public string PressureValueFormat
        {
            get { return _PressureValueFormat; }
            set { Set(ref _PressureValueFormat, value); }
        }

        /// <summary>
        /// Axis bounds bound by the charts; the constructor seeds defaults, and SetTempMinMax, its
        /// siblings and AddMeasurementValue replace them from the data.
        /// </summary>
        private int _TempMin = 0;
        public int TempMin
        {
            get { return _TempMin; }
            set { Set(ref _TempMin, value); }
        }
        private int _TempMax;
        public int TempMax
        {
            get { return _TempMax; }

            set { Set(ref _TempMax, value); }
        }

        private int _HumidityMin;
        public int HumidityMin
        {
            get { return _HumidityMin; }
            set { Set(ref _HumidityMin, value); }
        }
        private int _HumidityMax;
        public int HumidityMax
        {
            get { return _HumidityMax; }
            set { Set(ref _HumidityMax, value); }
        }

        private int _CO2Min;
        public int CO2Min
        {
            get { return _CO2Min; }
            set { Set(ref _CO2Min, value); }
        }
        private int _CO2Max;
        public int CO2Max
        {
            get { return _CO2Max; }
            set { Set(ref _CO2Max, value); }
        }

        private int _PressureMin;
        public int PressureMin
        {
            get { return _PressureMin; }
            set { Set(ref _PressureMin, value); }
        }
        private int _PressureMax;
        public int PressureMax
        {
            get { return _PressureMax; }
            set { Set(ref _PressureMax, value); }
        }

        private int _DewpointMin;
        public int DewpointMin
        {
            get { return _DewpointMin; }
            set { Set(ref _DewpointMin, value); }
        }
        private int _DewpointMax;
        public int DewpointMax
        {
            get { return _DewpointMax; }
            set { Set(ref _DewpointMax, value); }
        }

        private string _TempAxisTitle;
        public string TempAxisTitle
        {
            get { return _TempAxisTitle; }
            set { Set(ref _TempAxisTitle, value); }
        }
        private string _DewpointAxisTitle;
        public string DewpointAxisTitle
        {
            get { return _DewpointAxisTitle; }
            set { Set(ref _DewpointAxisTitle, value); }
        }
        private string _PressureAxisTitle;
        public string PressureAxisTitle
        {
            get { return _PressureAxisTitle; }
            set { Set(ref _PressureAxisTitle, value); }
        }

        /// <summary>
        /// Heater current level for the EEH310, accepted only when it differs from the stored
        /// value.
        /// </summary>
        private int _HeaterCurrent;
        public int HeaterCurrent
        {
            get { return _HeaterCurrent; }
            set
            {
                if (value != HeaterCurrent)
                {
                    if (value >= 5)   // values of 5 and above are ignored
                    {
                        return;
                    }

                    // The level is sent to the device right away only while the label reads
                    // "Heater OFF"; otherwise it is just stored, and the turn-on call in
                    // HandleHeaterOnOffCommand passes it later.
                    if (HeaterStatus == "Heater OFF")
                    {
                        _comm.EEH310TurnHeaterOn(EEHxDevice, value);
                    }
                    Set(ref _HeaterCurrent, value);
                }
            }
        }

        /// <summary>
        /// Heater label, set from bit 0 of the device's heater status on connect and flipped by
        /// HandleHeaterOnOffCommand; other code compares it with the literal "Heater OFF", so both
        /// strings must stay unchanged.
        /// </summary>
        private string _HeaterStatus;
        public string HeaterStatus
        {
            get { return _HeaterStatus; }
            set { Set(ref _HeaterStatus, value); }
        }

        #endregion

        #region Declaration for Measurement View

        private string _LastLogError;
        public string LastLogError
        {
            get { return _LastLogError; }
            set { Set(ref _LastLogError, value); }
        }

        /// <summary>
        /// Sample number stored in each ReadEntry: it counts up across logging and pause, restarts
        /// at 1 on every tick while not logging, and StopLogging sets it to 0.
        /// </summary>
        private int _CurSampleNum;
        public int CurSampleNum
        {
            get { return _CurSampleNum; }
            set { Set(ref _CurSampleNum, value); }
        }

        /// <summary>
        /// Formatted current readings for display; only humidity carries a unit suffix, the others
        /// are plain numbers in the selected unit.
        /// </summary>
        private string _HumidityValueAndUnit;
        public string HumidityValueAndUnit
        {
            get { return _HumidityValueAndUnit; }
            set { Set(ref _HumidityValueAndUnit, value); }
        }
        private string _TemperatureValueAndUnit;
        public string TemperatureValueAndUnit
        {
            get { return _TemperatureValueAndUnit; }
            set { Set(ref _TemperatureValueAndUnit, value); }
        }
        private string _DewpointValueAndUnit;
        public string DewpointValueAndUnit
        {
            get { return _DewpointValueAndUnit; }
            set { Set(ref _DewpointValueAndUnit, value); }
        }
        private string _CO2ValueMean;
        public string CO2ValueMean
        {
            get { return _CO2ValueMean; }
            set { Set(ref _CO2ValueMean, value); }
        }
        private string _CO2ValueRaw;
        public string CO2ValueRaw
        {
            get { return _CO2ValueRaw; }
            set { Set(ref _CO2ValueRaw, value); }
        }

        private string _PressureValueAndUnit;
        public string PressureValueAndUnit
        {
            get { return _PressureValueAndUnit; }
            set { Set(ref _PressureValueAndUnit, value); }
        }

        /// <summary>
        /// Target CSV file; while it is empty CanSPCLog keeps the start command disabled.
        /// </summary>
        private string _CSVPath;
        public string CSVPath
        {
            get { return _CSVPath; }
            set { Set(ref _CSVPath, value); }
        }


        /// <summary>
        /// The command title doubles as the logging state, "Start", "Pause" or "Resume":
        /// HandleSPCLog branches on it, and the settings and file commands are allowed only while
        /// it reads "Start".
        /// </summary>
        private RelayCommand _StartPauseContinueLogCommand;
        public RelayCommand StartPauseContinueLogCommand
        {
            get { return _StartPauseContinueLogCommand; }
        }

        private RelayCommand _StopLogCommand;
        public RelayCommand StopLogCommand
        {
            get { return _StopLogCommand; }

        }

        private RelayCommand _SelectLogFileCommand;
        public RelayCommand SelectLogFileCommand
        {
            get { return _SelectLogFileCommand; }
        }

        private RelayCommand _LogSettingsCommand;
        public RelayCommand LogSettingsCommand
        {
            get { return _LogSettingsCommand; }
        }

        private RelayCommand _RescanCommand;
        public RelayCommand RescanCommand
        {
            get { return _RescanCommand; }
        }

        /// <summary>
        /// Rebuilds the interface list so that newly attached serial ports appear, then restarts
        /// the session.
        /// </summary>
        private void HandleRescan(object obj)
        {
            UpdateInterfaceList();
            // Queued at background dispatcher priority, so the rescan returns and the updated list
            // is rendered before InitMeasurement opens the device.
            DispatcherHelper.RunAsync(() =>
            {
                InitMeasurement();
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        private RelayCommand _HeaterOnOffCommand;

        /// <summary>
        /// Command to turn Heater on/off
        /// </summary>
        public RelayCommand HeaterOnOffCommand
        {
            get { return _HeaterOnOffCommand; }
        }

        /// <summary>
        /// Each press swaps the label between the two heater strings and sends the matching device
        /// call; the button stays disabled until the next non-EE240 tick re-enables it after its
        /// humidity and temperature reads.
        /// </summary>
        private void HandleHeaterOnOffCommand(object obj)
        {
            if (HeaterStatus == "Heater OFF")
            {
                _comm.EEH310TurnHeaterOff(EEHxDevice);
                HeaterStatus = "Heater ON";
                HeaterButtonEnabled = false;

            }
            else
            {
                _comm.EEH310TurnHeaterOn(EEHxDevice, HeaterCurrent);
                HeaterStatus = "Heater OFF";
                HeaterButtonEnabled = false;
            }
        }

        private bool _HeaterButtonEnabled;

        /// <summary>
        /// Heaterbutton is disabled unless a measurement has been sucessefully read.
        /// </summary>
        public bool HeaterButtonEnabled
        {
            get { return _HeaterButtonEnabled; }
            set { Set(ref _HeaterButtonEnabled, value); }
        }

        /// <summary>
        /// Network address used to find an EE240 base station.
        /// </summary>
        public string IP
        {
            get { return _IP; }
            set
            {
                Set(ref _IP, value);

                if (EEHxDevice != null)
                {
                    // With a device already found, a new address is scanned at once, and the scan
                    // result, which may be null, replaces the device.
                    EEHxDevice = _comm.Scan(IP);
                }

                
                // Chart time restarts at zero for readings from the new address.
                _ChartLoggingStarted = DateTime.Now;

            }
        }


        /// <summary>
        /// Order is set by UpdateInterfaceList; SelectedInterfaceIdx indexes into it, and the
        /// Is...Interface properties compare the name found there.
        /// </summary>
        private List<string> _InterfaceList;
        public List<string> InterfaceList
        {
            get { return _InterfaceList; }
            set { Set(ref _InterfaceList, value); }
        }

        /// <summary>
        /// Index into InterfaceList. Once the timer exists, every assignment restarts the whole
        /// measurement session on the selected entry, even when the index is unchanged.
        /// </summary>
        private int _SelectedInterfaceIdx;
        public int SelectedInterfaceIdx
        {
            get { return _SelectedInterfaceIdx; }
            set
            {
                logger.Trace(string.Format("Selected interface: {0}", value));
                if (_timer == null)                                         // this is important so the Programm does not crash on startup!
                {
                    UpdateSelectedInterfaceIdx(value);
                }
                else
                {
                    // Holding the device lock keeps a tick from running between tear-down and
                    // restart; InitMeasurement takes the lock again, which works because the lock
                    // is re-entrant.
                    lock (_timer)
                    {
                        TerminateMeasurement();
                        UpdateSelectedInterfaceIdx(value);
                        InitMeasurement();
                        // The charts are not cleared here; the next AddMeasurementValue clears
                        // them on the UI thread.
                        _shouldClearCharts = true;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the index and, on a change, persists the interface name and sets the window name.
        /// </summary>
        private void UpdateSelectedInterfaceIdx(int value)
        {
            // The extra names also raise change notices for IsEEHxInterface and IsUARTInterface,
            // which are computed from the index.
            if (Set(ref _SelectedInterfaceIdx, value, nameof(SelectedInterfaceIdx), false, nameof(IsEEHxInterface), nameof(IsUARTInterface)))
            {
                // The name, not the index, is saved because port count and numbering can differ at
                // the next start; the constructor looks the name up again with IndexOf.
                Properties.Settings.Default.Interface = _InterfaceList[_SelectedInterfaceIdx];
                Properties.Settings.Default.Save();

                // Index 0 is the "EEHx" entry; any other index, whether a serial port, "EEH310" or
                // "EE240", gets the second name.
                switch (_SelectedInterfaceIdx)
                {
                    case 0:
                        Name = "EEHx Evaluation Software";
                        break;
                    case 1:
                        Name = "EE895 Evaluation Software";
                        break;
                    default:
                        Name = "EE895 Evaluation Software";
                        break;
                }
            }
        }

        public bool IsEEHxInterface { get { return (_SelectedInterfaceIdx == 0); } }
        // The EEH310 is read over the EEHx path, so its resolutions are read and written. "EE240"
        // counts here so the resolution calls leave the EEHx interface closed.
        public bool IsUARTInterface { get { return (_SelectedInterfaceIdx >= 1 && !IsEEH310Interface); } }

        /// <summary>
        /// Both are computed from the entry's name, so they need a valid index; an index at or
        /// beyond InterfaceList.Count throws.
        /// </summary>
        public  bool IsEEH310Interface { get { return (_InterfaceList[_SelectedInterfaceIdx] == "EEH310"); } }

        public bool IsEE240Interface { get { return (_InterfaceList[_SelectedInterfaceIdx] == "EE240"); } }
        /// <summary>
        /// "EEHx" is always entry 0, the COM ports follow in numeric order, then "EEH310" and
        /// "EE240". Index 0 selects the EEHx path and a COM port a serial port. The sort expects
        /// names of the form "COM&lt;n&gt;"; any other name makes Convert.ToInt32 throw.
        /// </summary>
        private void UpdateInterfaceList()
        {
            List<string> interfaceList = new List<string>() { "EEHx" };

            var comPorts = SerialPort.GetPortNames();
            if (comPorts.Length > 0)
            {
                // Sorted by the number after "COM", so COM10 follows COM9 instead of COM1 as a
                // plain string sort would place it.
                foreach (var port in comPorts.OrderBy(q => Convert.ToInt32(q.Replace("COM", string.Empty))).ToList())
                {
                    // Skips names already in the list, so a port reported twice appears once.
                    if (!interfaceList.Exists(p => p == port))
                    {
                        interfaceList.Add(port);
                        logger.Trace("Found port: " + port);
                    }
                }
            }
            interfaceList.Add("EEH310");
            interfaceList.Add("EE240");

            InterfaceList = interfaceList;

            // If the list shrank below the current index, the selection falls back to entry 0, and
            // the setter then restarts the session when the timer exists.
            if (SelectedInterfaceIdx >= interfaceList.Count) SelectedInterfaceIdx = 0;
        }

        private RelayCommand _ToggleInterfaceCommand;
        public RelayCommand ToggleInterfaceCommand
        {
            get { return _ToggleInterfaceCommand; }
        }

        /// <summary>
        /// Waiting for the lock lets a running tick finish; the flag is then picked up by the next
        /// tick, so the toggle never overlaps a read.
        /// </summary>
        private void ToggleEE895Interface(object obj)
        {
            lock (_timer)
            {
                EE895ToggleItfInProgress = true;    // Timer will do that actual toggle
            }
        }

        private bool _EE895ToggleItfInProgress = false;
        public bool EE895ToggleItfInProgress
        {
            get { return _EE895ToggleItfInProgress; }
            set { Set(ref _EE895ToggleItfInProgress, value); }
        }

        /// <summary>
        /// The two flags mirror each other: setting one sets the other to its negation. The
        /// recursion stops after one hop because the second Set sees no change; e.g. setting I2C
        /// true sets UART false, which assigns I2C true again and stops.
        /// </summary>
        private bool _EE895_UARTInterface = true;
        public bool EE895_UARTInterface
        {
            get { return _EE895_UARTInterface; }
            set
            {
                if (Set(ref _EE895_UARTInterface, value))
                {
                    EE895_I2cInterface = !_EE895_UARTInterface;
                }
            }
        }

        private bool _EE895_I2CInterface;
        public bool EE895_I2cInterface
        {
            get { return _EE895_I2CInterface; }
            set
            {
                if (Set(ref _EE895_I2CInterface, value))
                {
                    EE895_UARTInterface = !_EE895_I2CInterface;
                }
            }
        }

        /// <summary>
        /// Reported by the serial Open call when the chosen port is in use elsewhere; set to false
        /// on the EEHx and EEH310 paths.
        /// </summary>
        private bool _comInUse;
        public bool SelectedCOMInUseException
        {
            get { return _comInUse; }
            set { Set(ref _comInUse, value); }
        }

        /// <summary>
        /// Device found by the last scan, or null when none answered; its IsAlive flag is what the
        /// tick and the setters test before talking to the device.
        /// </summary>
        private EEHxDevice _EEHxDevice;
        public EEHxDevice EEHxDevice
        {
            get { return _EEHxDevice; }
            set { Set(ref _EEHxDevice, value); }
        }

        /// <summary>
        /// Logging states: active after Start or Resume, paused after Pause (active false), both
        /// false after Stop; lines are written on each tick only while active.
        /// </summary>
        private bool _IsLoggingActive;
        public bool IsLoggingActive
        {
            get { return _IsLoggingActive; }
            set { Set(ref _IsLoggingActive, value); }
        }

        private bool _IsLoggingPaused;
        public bool IsLoggingPaused
        {
            get { return _IsLoggingPaused; }
            set { Set(ref _IsLoggingPaused, value); }
        }

        /// <summary>
        /// Starts at -1 so the constructor's first assignment from settings, even 0, passes Set and
        /// picks the collection and the axis title.
        /// </summary>
        private int _TemperatureUnitCode = -1;
        public int TemperatureUnitCode
        {
            get { return _TemperatureUnitCode; }
            set
            {
                // On a change the code is persisted and the bound collection switches to the
                // matching unit.
                if (Set(ref _TemperatureUnitCode, value))
                {
                    Properties.Settings.Default.TemperatureUnitCode = value;
                    Properties.Settings.Default.Save();

                    string temperatureUnitASCII;
                    // Code 1 is Fahrenheit, 2 is Kelvin and any other value Celsius; e.g. code 1
                    // selects the Fahrenheit collection and titles the axis "Temperature [°F]".
                    switch (_TemperatureUnitCode)
                    {
                        case 1:
                            temperatureUnitASCII = "°F";
                            TemperatureMeasVals = _TemperatureMeasValsFahrenheit;
                            break;
                        case 2:
                            temperatureUnitASCII = "K";
                            TemperatureMeasVals = _TemperatureMeasValsKelvin;
                            break;
                        default:
                            temperatureUnitASCII = "°C";
                            TemperatureMeasVals = _TemperatureMeasValsCelsius;
                            break;
                    }

                    TempAxisTitle = "Temperature [" + temperatureUnitASCII + "]";

                    // With history present, the display value, axis bounds and plot view are
                    // refreshed from the newly chosen collection at once, instead of waiting for
                    // the next tick.
                    if (TemperatureMeasVals.Count > 0)
                    {
                        TemperatureValueAndUnit = TemperatureMeasVals.Last().Value.ToString(_TempValueFormat);
                        SetTempMinMax();
                        ResetPlots();
                    }
                }
            }
        }

        /// <summary>
        /// Same scheme as TemperatureUnitCode, applied to the dew point collections and axis.
        /// </summary>
        private int _DewpointUnitCode = -1;
        public int DewpointUnitCode
        {
            get { return _DewpointUnitCode; }
            set
            {
                if (Set(ref _DewpointUnitCode, value))
                {
                    Properties.Settings.Default.DewPointUnitCode = value;
                    Properties.Settings.Default.Save();

                    string temperatureUnitASCII;
                    switch (_DewpointUnitCode)
                    {
                        case 1:
                            temperatureUnitASCII = "°F";
                            DewpointMeasVals = _DewPointMeasValsFahrenheit;
                            break;
                        case 2:
                            temperatureUnitASCII = "K";
                            DewpointMeasVals = _DewPointMeasValsKelvin;
                            break;
                        default:
                            temperatureUnitASCII = "°C";
                            DewpointMeasVals = _DewPointMeasValsCelsius;
                            break;
                    }

                    DewpointAxisTitle = "Dewpoint [" + temperatureUnitASCII + "]";

                    if (DewpointMeasVals.Count > 0)
                    {
                        DewpointValueAndUnit = DewpointMeasVals.Last().Value.ToString(_DewPointValueFormat);
                        SetDewPointMinMax();
                        ResetPlots();
                    }
                }
            }
        }

        /// <summary>
        /// Only two units: code 1 selects psi and any other value mbar.
        /// </summary>
        private int _PressureUnitCode = -1;
        public int PressureUnitCode
        {
            get { return _PressureUnitCode; }
            set
            {
                if (Set(ref _PressureUnitCode, value))
                {
                    Properties.Settings.Default.PressureUnitCode = value;
                    Properties.Settings.Default.Save();

                    string pressureUnitASCII;
                    if (_PressureUnitCode == 1)
                    {
                        pressureUnitASCII = "psi";
                        PressureMeasVals = _PressureMeasValsPsi;
                    }
                    else
                    {
                        pressureUnitASCII = "mbar";
                        PressureMeasVals = _PressureMeasValsMbar;
                    }

                    PressureAxisTitle = "Pressure [" + pressureUnitASCII + "]";

                    if (PressureMeasVals.Count > 0)
                    {
                        PressureValueAndUnit = PressureMeasVals.Last().Value.ToString(_PressureValueFormat);
                        SetPressureMinMax();
                        ResetPlots();
                    }
                }
            }
        }

        /// <summary>
        /// Resolution code for non-EEH310 devices, -1 until read. Assigning it writes the code to
        /// the device through SetADResolution, while ReadADResolution sets the field directly so a
        /// value read back is not written again.
        /// </summary>
        private int _ResolutionCode = -1;
        public int ResolutionCode
        {
            get { return _ResolutionCode; }
            set
            {
                if (Set(ref _ResolutionCode, value))
                {
                    SetADResolution();
                }
            }
        }

        /// <summary>
        /// EEH310 temperature and humidity resolutions, 5 by default.
        /// </summary>
        private int _EEH310ResolutionT = 5;
        public int EEH310ResolutionT
        {
            get { return _EEH310ResolutionT; }
            set
            {
                if (Set(ref _EEH310ResolutionT, value, nameof(EEH310ResolutionT)))
                {
                    // Changing a resolution selects mode 15. That value takes the else branch of
                    // EEH310MeasurementPeriode, whose SetADResolution writes the new resolutions
                    // before periodic measurement restarts at the custom interval.
                    EEH310MeasurementPeriode = 15;
                }
            }
        }

        private int _EEH310ResolutionH = 5;
        public int EEH310ResolutionH
        {
            get { return _EEH310ResolutionH; }
            set
            {
                if (Set(ref _EEH310ResolutionH, value, nameof(EEH310ResolutionH)))
                {
                    EEH310MeasurementPeriode = 15;
                }
            }
        }

        /// <summary>
        /// Seconds between ticks as chosen by the user, persisted in settings.
        /// </summary>
        private int _SamplingRate;
        public int SamplingRate
        {
            get { return _SamplingRate; }
            set
            {
                if (_timer == null)
                {
                    UpdateSamplingRate(value);
                }
                else
                {
                    // Waiting for the lock lets a running tick finish before its due time is
                    // replaced.
                    lock (_timer)
                    {
                        UpdateSamplingRate(value);
                    }
                }
            }
        }

        private void UpdateSamplingRate(int value)
        {
            // Clamped to 1 to 3600 seconds; e.g. 0 becomes 1 and 5000 becomes 3600.
            if (value < 1) value = 1;
            else if (value > 3600) value = 3600;

            if (Set(ref _SamplingRate, value))
            {
                Settings.Default.SamplingRate = _SamplingRate;
                Settings.Default.Save();

                // Without a live device the timer keeps its 1 s retry pace; the new rate takes
                // effect once a device is found, because the tick then re-arms with it.
                if (EEHxDevice == null || EEHxDevice.IsAlive == false)
                {
                    _timer.Change(1000, Timeout.Infinite);
                    logger.Trace("Set timeout for timer: 1000");
                }
                else            // Only change stamplingrate when device is found
                {
                    // E.g. a rate of 5 gives a due time of 5000 ms; later ticks also subtract
                    // their measuring time.
                    _timer.Change(Math.Max(100, _SamplingRate * 1000), Timeout.Infinite);
                    logger.Trace(string.Format("Set timeout for timer: {0}", Math.Max(100, _SamplingRate * 1000)));
                }
            }
        }

        /// <summary>
        /// Sampling rate inside the sensor, read from EE895 devices on connect.
        /// </summary>
        private int _SensorSamplingRate;
        public int SensorSamplingRate
        {
            get { return _SensorSamplingRate; }
            set
            {
                if (EEHxDevice != null)
                {
                    // Clamped to 10 to 3600; e.g. 4 becomes 10.
                    if (value < 10) value = 10;
                    else if (value > 3600) value = 3600;

                    if (value != _SensorSamplingRate && EEHxDevice != null && EEHxDevice.IsAlive == true)
                    {
                        lock (_timer)
                        {
                            // The field changes only if the device accepts the value, so a refused
                            // write leaves the old value in place.
                            if (_comm.SetSensorSamplingRate(EEHxDevice, value))
                            {
                                Set(ref _SensorSamplingRate, value);
                            }
                        }
                    }
                }
            }
        }

        // Declaration for EEH310 Viewmodel

        private double _SensorSamplingRateEEH310;
        /// <summary>
        /// Custom measuring interval for EEH310 mode 15; for modes 0 to 14 EEH310MeasurementPeriode
        /// writes the mode's own interval here.
        /// </summary>
        public double SensorSamplingRateEEH310
        {
            get { return _SensorSamplingRateEEH310; }
            set
            {
                if (EEHxDevice != null && EEHxDevice.Type == EEHxType.EEH310)
                {
                    lock (_timer)
                    {
                        // The field is stored before the device call, so it keeps the new value
                        // even if that call fails.
                        Set(ref this._SensorSamplingRateEEH310, value);
                        _comm.EEH310SetMeasuringIntervall(EEHxDevice, value);

                        // Mode 15 makes the device run periodically at this interval; if 15 is
                        // already current, the else branch of that setter still sends the interval
                        // and restarts the periodic run.
                        EEH310MeasurementPeriode = 15;
                    }
                }
            }
        }

        /// <summary>
        /// Filter coefficient inside the sensor, clamped to 1 to 20 and changed only when the
        /// device accepts it, under the device lock.
        /// </summary>
        private int _SensorFilterCoeff;
        public int SensorFilterCoeff
        {
            get { return _SensorFilterCoeff; }
            set
            {
                if (value < 1) value = 1;
                else if (value > 20) value = 20;

                if (value != _SensorFilterCoeff && EEHxDevice != null && EEHxDevice.IsAlive == true)
                {
                    lock (_timer)
                    {
                        if (_comm.SetSensorFilterCoeff(EEHxDevice, value))
                        {
                            Set(ref _SensorFilterCoeff, value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// EEH310 measurement mode from 0 to 17. Modes 0 to 14 each encode an interval and a
        /// resolution, 15 runs periodically at SensorSamplingRateEEH310, and 16 and 17 are
        /// single-shot modes read on each tick.
        /// </summary>
        private int _EEH310MeasurementPeriode;
        public int EEH310MeasurementPeriode
        {
            get { return _EEH310MeasurementPeriode; }
            set
            {
                // Out-of-range values are clamped; e.g. -3 becomes 0 and 20 becomes 17.
                if (value < 0) value = 0;
                else if (value > 17) value = 17;

                // Modes 0 to 14 are sent only when they differ from the current mode and the
                // device is live; all other cases go to the else branch.
                if (value != _EEH310MeasurementPeriode && EEHxDevice != null && EEHxDevice.IsAlive == true && value < 15)
                {
                    lock (_timer)
                    {
                        double measuringInterval;
                        // The mode's group of three picks the interval in seconds: 0–2 give 2, 3–5
                        // give 1, 6–8 give 0.5, 9–11 give 0.25 and 12–14 give 0.1.
                        if (value >= 0 && value < 3) measuringInterval = 2;
                        else if (value >= 3 && value < 6) measuringInterval = 1;
                        else if (value >= 6 && value < 9) measuringInterval = 0.5;
                        else if (value >= 9 && value < 12) measuringInterval = 0.25;
                        else if (value >= 12 && value < 15) measuringInterval = 0.1;
                        else measuringInterval = this.SensorSamplingRateEEH310;

                        // The mode modulo 3 picks one resolution for both T and H: remainder 0
                        // gives 5, 1 gives 3, 2 gives 2. E.g. mode 4 means 1 s at resolution 3,
                        // and mode 12 means 0.1 s at resolution 5.
                        if (value % 3 == 0)
                        {
                            this._EEH310ResolutionH = 5;
                            this._EEH310ResolutionT = 5;
                        }
                        else if (value % 3 == 1)
                        {
                            this._EEH310ResolutionH = 3;
                            this._EEH310ResolutionT = 3;
                        }
                        else if (value % 3 == 2)
                        {
                            this._EEH310ResolutionH = 2;
                            this._EEH310ResolutionT = 2;
                        }

                        // The resolutions reach the device before the periodic start, so the new
                        // run uses them; the backing fields are set directly, so no change notice
                        // is raised for them here.
                        SetADResolution();

                        // Mode, interval and the single-shot flag are committed only if the device
                        // starts the periodic run.
                        if (_comm.EEH310StartPeriodicMeasurement(EEHxDevice, value))
                        {
                            Set(ref _EEH310MeasurementPeriode, value);
                            // The interval is stored without its setter, which would send it again
                            // and switch to mode 15.
                            Set(ref _SensorSamplingRateEEH310, measuringInterval, nameof(SensorSamplingRateEEH310));
                            _IsSingleShotMeasurement = false;
                        }
                    }
                }
                else
                {
                    // Reached for modes 15 to 17, for an unchanged mode, or without a live device;
                    // the resolution write is attempted in every one of these cases.
                    SetADResolution();

                    // EE310 PerodicMeasurement
                    if (EEHxDevice != null && EEHxDevice.IsAlive == true && value == 15)
                    {
                        lock (_timer)
                        {
                            // Mode 15 sends the custom interval first and commits only if both
                            // device calls succeed; this runs even when 15 is already the current
                            // mode.
                            if (_comm.EEH310SetMeasuringIntervall(EEHxDevice, this._SensorSamplingRateEEH310) &&
                                _comm.EEH310StartPeriodicMeasurement(EEHxDevice, value))
                            {
                                Set(ref _EEH310MeasurementPeriode, value);
                                _IsSingleShotMeasurement = false;
                            }
                        }
                    }
                    // EE310 SingleShotMeasurement
                    else if (value != _EEH310MeasurementPeriode && EEHxDevice != null && EEHxDevice.IsAlive == true && value == 16)
                    {
                        // Single-shot modes send nothing now; on each sample the tick passes the
                        // mode to EEH310SingleShotMeasurement.
                        lock (_timer)
                        {
                            Set(ref _EEH310MeasurementPeriode, value);
                            _IsSingleShotMeasurement = true;
                        }
                    }
                    else if (value != _EEH310MeasurementPeriode && EEHxDevice != null && EEHxDevice.IsAlive == true && value == 17)
                    {
                        lock (_timer)
                        {
                            Set(ref _EEH310MeasurementPeriode, value);
                            _IsSingleShotMeasurement = true;
                        }
                    }
                }
            }
        }


        private ObservableCollection<ChartMeasVal> _TemperatureMeasVals;

        /// <summary>
        /// Points at the Celsius, Fahrenheit or Kelvin collection chosen by TemperatureUnitCode;
        /// the chart and SetTempMinMax read through it.
        /// </summary>
        public ObservableCollection<ChartMeasVal> TemperatureMeasVals
        {
            get { return _TemperatureMeasVals; }
            private set { Set(ref _TemperatureMeasVals, value); }
        }

        private ObservableCollection<ChartMeasVal> _DewpointMeasVals;

        public ObservableCollection<ChartMeasVal> DewpointMeasVals
        {
            get { return _DewpointMeasVals; }
            private set { Set(ref _DewpointMeasVals, value); }
        }

        private ObservableCollection<ChartMeasVal> _PressureMeasVals;

        public ObservableCollection<ChartMeasVal> PressureMeasVals
        {
            get { return _PressureMeasVals; }
            private set { Set(ref _PressureMeasVals, value); }
        }


        private RelayCommand _ResetChartCommand;
        public RelayCommand ResetChartCommand
        {
            get { return _ResetChartCommand; }
        }

        private RelayCommand _ResetViewCommand;
        public RelayCommand ResetViewCommand
        {
            get { return _ResetViewCommand; }
        }
        #endregion

        #region Construction and Destruction
        public MeasurementVM()
            : this("MeasurementVM")
        {
        }

        /// <summary>
        /// Builds the interface list and restores the saved interface, display formats, chart
        /// collections and units, then creates the commands and the stopped timer.
        /// SelectedInterfaceIdx is assigned while _timer is still null, so no session starts here,
        /// and the collections exist before the unit setters select one.
        /// </summary>
        public MeasurementVM(string vmName)
            : base(vmName)
        {
            UpdateInterfaceList();
            // A saved name that is no longer present gives -1, and the first entry is saved in its
            // place.
            int idx = _InterfaceList.IndexOf(Properties.Settings.Default.Interface);
            if (idx >= 0 && idx < _InterfaceList.Count)
            {
                SelectedInterfaceIdx = idx;
            }
            else
            {
                Properties.Settings.Default.Interface = _InterfaceList[0];
                Properties.Settings.Default.Save();
            }

            // Decimal places per quantity come from app settings, with 2 (or 1 for CO2 and
            // pressure) as the fallback value.
            int digits = StringHelper.ToInt32(AppSettings.GetValue("DecimalPlacesForUI_RH", string.Empty), 2);
            // Builds a numeric format with that many decimals: 2 digits pad "0." to length 4,
            // giving "0.00".
            _HumidityValueFormat = "0.".PadRight(2 + digits, '0');

            digits = StringHelper.ToInt32(AppSettings.GetValue("DecimalPlacesForUI_T", string.Empty), 2);
            _TempValueFormat = "0.".PadRight(2 + digits, '0');

            digits = StringHelper.ToInt32(AppSettings.GetValue("DecimalPlacesForUI_CO2", string.Empty), 1);
            _CO2ValueFormat = "0.".PadRight(2 + digits, '0');

            digits = StringHelper.ToInt32(AppSettings.GetValue("DecimalPlacesForUI_Pressure", string.Empty), 1);
            _PressureValueFormat = "0.".PadRight(2 + digits, '0');

            // Dew point reuses the temperature setting for its decimal places.
            digits = StringHelper.ToInt32(AppSettings.GetValue("DecimalPlacesForUI_T", string.Empty), 2);
            _DewPointValueFormat = "0.".PadRight(2 + digits, '0');

            // All history collections must exist before the unit codes below are assigned, because
            // those setters select and read them.
            HumidityMeasVals = new ObservableCollection<ChartMeasVal>();
            _TemperatureMeasValsCelsius = new ObservableCollection<ChartMeasVal>();
            _TemperatureMeasValsFahrenheit = new ObservableCollection<ChartMeasVal>();
            _TemperatureMeasValsKelvin = new ObservableCollection<ChartMeasVal>();
            _PressureMeasValsMbar = new ObservableCollection<ChartMeasVal>();
            _PressureMeasValsPsi = new ObservableCollection<ChartMeasVal>();
            CO2MeasValsRaw = new ObservableCollection<ChartMeasVal>();
            CO2MeasValsMean = new ObservableCollection<ChartMeasVal>();
            _DewPointMeasValsCelsius = new ObservableCollection<ChartMeasVal>();
            _DewPointMeasValsFahrenheit = new ObservableCollection<ChartMeasVal>();
            _DewPointMeasValsKelvin = new ObservableCollection<ChartMeasVal>();

            // The unit codes from settings select the bound collections and axis titles through
            // their setters.
            TemperatureUnitCode = Properties.Settings.Default.TemperatureUnitCode;
            PressureUnitCode = Properties.Settings.Default.PressureUnitCode;
            DewpointUnitCode = Properties.Settings.Default.DewPointUnitCode;

            // Initial label until a connected EEH310 reports its heater state.
            HeaterStatus = "Heater ON";

            // Written to the field directly, because the setter would re-arm _timer, which is
            // created only further down.
            _SamplingRate = Properties.Settings.Default.SamplingRate;

            _ResetChartCommand = new RelayCommand("Reset chart", HandleResetChart, CanResetChart);
            _ResetViewCommand = new RelayCommand("Reset view", HandleResetView, CanResetView);
            _ClearChartDataCommand = new RelayCommand("Clear charts", HandleClearCharts, CanClearCharts);

            // Each command's title is its label; the start command's title also tracks the logging
            // state.
            _StartPauseContinueLogCommand = new RelayCommand("Start", HandleSPCLog, CanSPCLog);
            _StopLogCommand = new RelayCommand("Stop", HandleStopLog, CanStopLog);
            _SelectLogFileCommand = new RelayCommand("Select logfile", HandleSelectLogFile, CanSelectLogFile);

            _LogSettingsCommand = new RelayCommand("Log settings", HandleLogSettings, CanLogSettings);


            _RescanCommand = new RelayCommand("Rescan", HandleRescan);

            _ToggleInterfaceCommand = new RelayCommand("Toogle EE895 interface", ToggleEE895Interface);
            _HeaterOnOffCommand = new RelayCommand("Toggle Heater", HandleHeaterOnOffCommand);

            // Created with no due time and no period; InitMeasurement starts it with due time 0,
            // and each tick re-arms it once.
            _timer = new Timer(new TimerCallback(TimerCallback), null, Timeout.Infinite, Timeout.Infinite);
            // Logging settings are loaded from stored settings; the generator receives the new
            // object whenever the settings dialog returns one.
            _Settings = CSVSettings.GetFromSettings();
            _Generator = new CSVGenerator(_Settings);

            // Default axis ranges, used until the first readings replace them.
            _TempMin = 20;
            _TempMax = 30;

            _DewpointMin = 20;
            _DewpointMax = 30;

            _HumidityMin = 10;
            _HumidityMax = 50;

            _CO2Min = 400;
            _CO2Max = 1500;

            _PressureMin = 600;
            _PressureMax = 1050;

            this._IsSingleShotMeasurement = false;

            _HeaterButtonEnabled = true;

            // Default base-station address; the same literal is restored when a scan at the
            // current address finds nothing.
            _IP = "http://192.168.0.64/";
            _AppInfo = App.Instance.AppInfo;


            // Empty EE240 containers, so bindings have objects before a base station is read.
            _baseStation = new EE240BaseStation();
            _transmitters = new EE240Transmitters();
            _probes = new EE240Probes();

            _ListofPlots = new ObservableCollection<PlotModel>();
        }

        /// <summary>
        /// Builds the EE240 plot set: one model per distinct measurand across all probes, titled
        /// with its MeasurandCodes name and given a time axis and a value axis, plus battery and
        /// RSSI plots while transmitter data is shown. These titles are the keys
        /// CreateLinesinPlotModels and InsertDynamicValues use to find a plot, so they must match
        /// exactly.
        /// </summary>
        private void CreatePlots(EEHxComm.EE240Probes probes)
        {
            // A fresh collection replaces the one ClearPlotModels may have set to null, and the
            // setter notifies the bound view.
            ListofPlots = new ObservableCollection<PlotModel>();           // Clear ListofPlots

            foreach (var probe in probes.probes)                                 // Loop through Probes - Plot kind of overview for that probe
            {
                foreach (var meas in probe.Value.MeasVals)
                {
                    // Probes measuring the same quantity share one plot and each gets its own line
                    // later; e.g. two probes reporting temperature give one temperature plot with
                    // two lines.
                    if (!(this.ListofPlots.Where(t => t.Title == ((MeasurandCodes)meas.Key.ToInt()).ToString()).Any()))       // Prevents Duplicates of Title
                    {
                        this.ListofPlots.Add(
                        new PlotModel
                        {
                            Title = ((MeasurandCodes)meas.Key.ToInt()).ToString(),

                        });

                        // The plot just added is found again by its title to attach the bottom
                        // time axis in seconds.
                        this.ListofPlots.Where(t => t.Title == ((MeasurandCodes)meas.Key.ToInt()).ToString()).First().Axes.Add(
                            new LinearAxis
                            {
                                Position = AxisPosition.Bottom,
                                Title = "Time [s]",
                                MajorGridlineStyle = LineStyle.Solid,
                                MinorGridlineStyle = LineStyle.Dot,
                                AxisDistance = 4
                            });

                        // The value axis adds 20% padding above and below the data range.
                        this.ListofPlots.Where(t => t.Title == ((MeasurandCodes)meas.Key.ToInt()).ToString()).First().Axes.Add(
                            new LinearAxis
                            {
                                Position = AxisPosition.Left,
                                Title = ((MeasurandCodes)meas.Key.ToInt()).ToString(),
                                MajorGridlineStyle = LineStyle.Solid,
                                MinorGridlineStyle = LineStyle.Dot,
                                AxisDistance = 4,
                                MaximumPadding = 0.2,
                                MinimumPadding = 0.2

                            });
                    }
                }
            }

            // The titles "BatterVolt" and "RSSI-Pct" must match the lookups in
            // CreateLinesinPlotModels and InsertDynamicValues.
            if (VisualizeTransmitterData)
            {
                this.ListofPlots.Add(
                        new PlotModel
                        {
                            Title = "BatterVolt",
                        });

                this.ListofPlots.Where(t => t.Title == "BatterVolt").First().Axes.Add(
                    new LinearAxis
                    {
                        Position = AxisPosition.Bottom,
                        Title = "Time [s]",
                        MajorGridlineStyle = LineStyle.Solid,
                        MinorGridlineStyle = LineStyle.Dot,
                        AxisDistance = 4
                    });

                this.ListofPlots.Where(t => t.Title == "BatterVolt").First().Axes.Add(
                    new LinearAxis
                    {
                        Position = AxisPosition.Left,
                        Title = "BatterVolt",
                        MajorGridlineStyle = LineStyle.Solid,
                        MinorGridlineStyle = LineStyle.Dot,
                        AxisDistance = 4,
                        MaximumPadding = 0.2,
                        MinimumPadding = 0.2

                    });

                this.ListofPlots.Add(
                        new PlotModel
                        {
                            Title = "RSSI-Pct",
                        });

                this.ListofPlots.Where(t => t.Title == "RSSI-Pct").First().Axes.Add(
                    new LinearAxis
                    {
                        Position = AxisPosition.Bottom,
                        Title = "Time [s]",
                        MajorGridlineStyle = LineStyle.Solid,
                        MinorGridlineStyle = LineStyle.Dot,
                        AxisDistance = 4
                    });

                this.ListofPlots.Where(t => t.Title == "RSSI-Pct").First().Axes.Add(
                    new LinearAxis
                    {
                        Position = AxisPosition.Left,
                        Title = "RSSI-Pct",
                        MajorGridlineStyle = LineStyle.Solid,
                        MinorGridlineStyle = LineStyle.Dot,
                        AxisDistance = 4,
                        MaximumPadding = 0.2,
                        MinimumPadding = 0.2

                    });
            }
            // Cleared here so the tick stops rebuilding; ClearPlotModels sets it again.
            this.NeedNewPlots = false;
        }

        /// <summary>
        /// Set by ClearPlotModels and cleared by CreatePlots; while it is true, the EE240 branch of
        /// the tick rebuilds the plot set.
        /// </summary>
        public bool NeedNewPlots;

        #region EEHx Implementation

        /// <summary>
        /// Settings and file choice are locked while logging runs or is paused, that is, whenever
        /// the command title is not "Start".
        /// </summary>
        private bool CanLogSettings(object arg)
        {
            return (_StartPauseContinueLogCommand.Title == "Start");
        }

        private void HandleLogSettings(object obj)
        {
            // The dialog returns null on cancel, which leaves the current settings in place.
            var settings = BS.StaticLocator.ShowSettingsDialog(_Settings, this._EEHxDevice);
            if (settings != null)
            {
                // Accepted settings are persisted and then given to the generator, so the next
                // line uses them.
                settings.StoreInfo();

                _Settings = settings;
                _Generator.Settings = _Settings;
            }
        }

        private bool CanSelectLogFile(object arg)
        {
            return (_StartPauseContinueLogCommand.Title == "Start");
        }

        /// <summary>
        /// Lets the user pick an existing or a new file: CheckFileExists is off so a new name is
        /// accepted, and csv is added when no extension is typed.
        /// </summary>
        private void HandleSelectLogFile(object obj)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.AddExtension = true;
            dlg.CheckPathExists = true;
            dlg.CheckFileExists = false;
            dlg.DefaultExt = "csv";

            // ShowDialog returns null or false on cancel, and the path then stays unchanged.
            if (dlg.ShowDialog() ?? false) CSVPath = dlg.FileName;
        }

        private bool CanStopLog(object arg)
        {
            return _IsLoggingActive || _IsLoggingPaused;
        }

        private void HandleStopLog(object obj)
        {
            StopLogging();
        }

        /// <summary>
        /// Enabled with a file path and either a running log, so Pause is possible, or a live
        /// device, so Start or Resume can read data.
        /// </summary>
        private bool CanSPCLog(object arg)
        {
            return
                !String.IsNullOrEmpty(_CSVPath)
                && ((_IsLoggingActive && !_IsLoggingPaused) || _EEHxDevice != null && _EEHxDevice.IsAlive);
        }

        /// <summary>
        /// Routes by the current title; each handler sets the next title.
        /// </summary>
        private void HandleSPCLog(object obj)
        {
            if (_StartPauseContinueLogCommand.Title == "Start")
            {
                StartLogging();
            }
            else if (_StartPauseContinueLogCommand.Title == "Pause")
            {
                PauseLogging();
            }
            else if (_StartPauseContinueLogCommand.Title == "Resume")
            {
                ResumeLogging();
            }
        }

        /// <summary>
        /// Asks about existing data, writes the latest reading if it was not yet logged, then marks
        /// logging active; a failed write aborts without changing state.
        /// </summary>
        private void StartLogging()
        {
            try
            {
                if (File.Exists(_CSVPath))
                {
                    FileInfo fi = new FileInfo(_CSVPath);
                    // Files of 10 bytes or less count as empty and are appended to without asking.
                    if (fi.Length > 10)
                    {
                        MessageBoxResult res = CustomMessageBox.ShowYesNoCancel("The current selected logfile already contains data!"
                            + Environment.NewLine + Environment.NewLine
                            + "Do you want to overwrite (existing data will be lost)"
                            + Environment.NewLine
                            + "or append new data to the existing file?",
                            "Existing logfile",
                            "Overwrite", "Append", "Cancel",
                            MessageBoxImage.Question);

                        if (res == MessageBoxResult.Cancel) return;
                        // Yes is the Overwrite button and deletes the file; No, the Append button,
                        // keeps it, and new lines go at its end.
                        if (res == MessageBoxResult.Yes) File.Delete(_CSVPath);
                    }
                }

                string ex = "";
                CSVLine line = null;

                // The line is built under the device lock so that a tick cannot replace the
                // reading or the device halfway through.
                lock (_timer)
                {
                    if (_LastReadEntry != null)
                    {
                        if (_LastReadEntry.Time != _LastLogTime)
                        {
                            line = CreateCSVLine();
                        }
                    }
                }

                // EE240 sessions log the current transmitter and probe values instead of a single
                // reading.
                if (line != null)
                {
                    if (this.IsEE240Interface == false)
                    {
                        ex = TryToWriteLogEntry(line);
                    }
                    else
                    {
                        ex = TryToWriteLogEntry(this.transmitters, this.probes);
                    }
                }

                // A non-empty string is the writer's error text, and logging is not started.
                if (!String.IsNullOrEmpty(ex))
                {
                    MBoxManager.ShowError(ex);
                    return;
                }

                lock (_timer)
                {
                    LastLogError = "";
                    IsLoggingActive = true;
                }

                // From now on the command pauses, and the tick writes a line on each sample while
                // IsLoggingActive is true.
                _StartPauseContinueLogCommand.Title = "Pause";
            }
            catch (Exception ex)
            {
                MBoxManager.ShowError(
                    "A Problem with " + Environment.NewLine + _CSVPath + " occurred" + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Pausing stops the writing but keeps the file and lets the sample counter keep running.
        /// </summary>
        private void PauseLogging()
        {
            lock (_timer)
            {
                IsLoggingActive = false;
                IsLoggingPaused = true;
            }

            _StartPauseContinueLogCommand.Title = "Resume";
        }

        /// <summary>
        /// Same pre-write as StartLogging but without the overwrite question, so the last reading
        /// taken before resuming is logged at once.
        /// </summary>
        private void ResumeLogging()
        {
            string ex = "";
            CSVLine line = null;
            lock (_timer)
            {
                if (_LastReadEntry != null)
                {
                    if (_LastReadEntry.Time != _LastLogTime)
                    {
                        line = CreateCSVLine();
                    }
                }
            }

            if (line != null)
            {
                if (this.IsEE240Interface == false)
                {
                    ex = TryToWriteLogEntry(line);
                }
                else
                {
                    ex = TryToWriteLogEntry(this.transmitters, this.probes);
                }              
            }

            if (!String.IsNullOrEmpty(ex))
            {
                MBoxManager.ShowError(ex);
                return;
            }

            lock (_timer)
            {
                LastLogError = "";
                IsLoggingActive = true;
                IsLoggingPaused = false;
            }

            _StartPauseContinueLogCommand.Title = "Pause";
        }

        /// <summary>
        /// Stops writing and resets the counter; the tick restarts numbering at 1 on its next
        /// sample.
        /// </summary>
        private void StopLogging()
        {
            lock (_timer)
            {
                LastLogError = "";
                CurSampleNum = 0;
                IsLoggingActive = false;
                IsLoggingPaused = false;
            }

            _StartPauseContinueLogCommand.Title = "Start";
        }

        /// <summary>
        /// Appends one reading to the CSV file, opening and closing it for each write, and returns
        /// an empty string on success or an error text instead of throwing. A header from
        /// CreateFileStart goes first when the settings ask for field names and the file is missing
        /// or under 10 bytes.
        /// </summary>
        private string TryToWriteLogEntry(CSVLine pCSVLine = null)
        {
            try
            {
                bool includeFirstLine = false;
                if (_Settings.FirstLineContainsFieldNames)
                {
                    if (!File.Exists(_CSVPath))
                    {
                        includeFirstLine = true;
                    }
                    else
                    {
                        FileInfo fi = new FileInfo(_CSVPath);
                        // Under 10 bytes counts as empty, so an almost empty file still gets a
                        // header.
                        if (fi.Length < 10)
                        {
                            includeFirstLine = true;
                        }
                    }
                }

                string content = "";
                if (includeFirstLine)
                {
                    content = _Generator.CreateFileStart(_EEHxDevice);
                }
                // The line follows the optional header, so the first write to a new file puts
                // header and data into one append.
                content += _Generator.CreateFileLine(pCSVLine);

                // Nothing is written when the generator produced no text.
                if (String.IsNullOrEmpty(content)) return "";

                // Append mode creates the file if it is missing and writes at its end; the file is
                // closed after each entry, so it is not held open between ticks.
                using (FileStream stream = new FileStream(_CSVPath, FileMode.Append, FileAccess.Write))
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        writer.Write(content);

                        // Remembers which reading was written, for the duplicate check in
                        // StartLogging and ResumeLogging.
                        _LastLogTime = pCSVLine.Time;
                    }
                }

                return "";
            }
            catch (Exception ex)
            {
                // Errors come back as text: the tick stores it in LastLogError, and the start and
                // resume paths show it.
                return "Error writing log: " + ex.Message;
            }
        }
        /// <summary>
        /// EE240 variant: the same header rule and append, with content built from the transmitter
        /// and probe lists; the log time is the write time, since there is no single reading.
        /// </summary>
        private string TryToWriteLogEntry(EEHxComm.EE240Transmitters transmitters, EE240Probes probes)
        {
            try
            {
                bool includeFirstLine = false;
                if (_Settings.FirstLineContainsFieldNames)
                {
                    if (!File.Exists(_CSVPath))
                    {
                        includeFirstLine = true;
                    }
                    else
                    {
                        FileInfo fi = new FileInfo(_CSVPath);
                        if (fi.Length < 10)
                        {
                            includeFirstLine = true;
                        }
                    }
                }

                string content = "";

                if (includeFirstLine)
                {
                    content = _Generator.CreateFileStart(transmitters, probes);
                }

                content += _Generator.CreateFileLine(transmitters, probes);

                if (String.IsNullOrEmpty(content)) return "";

                using (FileStream stream = new FileStream(_CSVPath, FileMode.Append, FileAccess.Write))
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        writer.Write(content);

                        _LastLogTime = DateTime.Now;
                    }
                }

                return "";
            }
            catch (Exception ex)
            {
                return "Error writing log: " + ex.Message;
            }
        }

        #endregion

        /// <summary>
        /// Writes the chosen resolutions to the device under the device lock, reconnecting first if
        /// no live device is known. An EEH310 gets separate temperature and humidity values, and
        /// other devices get ResolutionCode as the temperature resolution. Errors are swallowed.
        /// </summary>
        private void SetADResolution()
        {
            lock (_timer)
            {
                // Skipped while shutting down, without a session, or when IsUARTInterface reports
                // the serial path.
                if (AppHelper.IsShuttingDown() || _comm == null || this.IsUARTInterface == true) return;

                // Reopens the interface and rescans, so a resolution change can still reach a
                // device that dropped out.
                if (_EEHxDevice == null || _EEHxDevice.IsAlive == false)
                {
                    _comm.Open();

                    EEHxDevice = _comm.Scan();
                }

                if (_EEHxDevice != null && _EEHxDevice.IsAlive == true)
                {
                    try
                    {
                        // The device type decides which resolution values are sent.
                        if (_EEHxDevice.Type == EEHxType.EEH310)
                        {
                            _comm.SetSensorResolution(_EEHxDevice, (byte)_EEH310ResolutionT, "T");
                            _comm.SetSensorResolution(_EEHxDevice, (byte)_EEH310ResolutionH, "H");
                        }
                        else
                        {
                            _comm.SetSensorResolution(_EEHxDevice, (byte)_ResolutionCode, "T");
                        }

                        return;
                    }
                    catch
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reads resolutions back from the device under the device lock and publishes them on the
        /// UI thread. It sets the backing fields and raises the change notices itself, because the
        /// setters would write the values back or switch the EEH310 mode. Results equal to 0xFF are
        /// skipped, and errors are swallowed.
        /// </summary>
        private void ReadADResolution()
        {
            lock (_timer)
            {
                if (AppHelper.IsShuttingDown() || _comm == null || this.IsUARTInterface == true) return;

                if (_EEHxDevice == null || _EEHxDevice.IsAlive == false)
                {
                    _comm.Open();

                    EEHxDevice = _comm.Scan();
                }

                if (_EEHxDevice != null && _EEHxDevice.IsAlive == true)
                {
                    try
                    {
                        if (_EEHxDevice.Type == EEHxType.EEH310)
                        {
                            byte bErgT = _comm.GetSensorResolution(_EEHxDevice, "T");
                            if (bErgT != 0xFF)
                            {
                                // Posted to the UI thread so the bound controls update there; the
                                // tick calls this method on every non-EE240 sample.
                                BaseApp.CheckBeginInvokeOnUI(new Action(() =>
                                {
                                    _EEH310ResolutionT = bErgT;
                                    NotifyPropertyChanged(nameof(EEH310ResolutionT));

                                }));
                            }
                            byte bErgH = _comm.GetSensorResolution(_EEHxDevice, "H");
                            if (bErgH != 0xFF)
                            {
                                BaseApp.CheckBeginInvokeOnUI(new Action(() =>
                                {
                                    _EEH310ResolutionH = bErgH;
                                    NotifyPropertyChanged(nameof(EEH310ResolutionH));
                                }));
                            }
                        }
                        else
                        {
                            byte bErg = _comm.GetSensorResolution(_EEHxDevice, "T");
                            if (bErg != 0xFF)
                            {
                                BaseApp.CheckBeginInvokeOnUI(new Action(() =>
                                {
                                    _ResolutionCode = bErg;
                                    NotifyPropertyChanged(nameof(ResolutionCode));
                                }));
                            }
                        }
                        return;
                    }
                    catch
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Starts a session: it tears down any previous one, opens the selected interface and
        /// scans; if no device answers, it tries every other interface in list order. A found
        /// device gets its type-specific settings read and the timer started at once. Any exception
        /// tears the session down again.
        /// </summary>
        private void InitMeasurement()
        {
            // Closes the old connection and stops the timer before a new EEHxComm is created.
            this.TerminateMeasurement();

            try
            {
                _comm = new EEHxComm.EEHxComm();
                if (IsEEHxInterface || IsEEH310Interface)
                {
                    _comm.Open();
                    SelectedCOMInUseException = false;
                }
                else
                {
                    bool inUse;
                    bool isI2c;
                    // The serial path reports whether the port is in use and whether the sensor
                    // answers over I2C.
                    _comm.Open(_InterfaceList[_SelectedInterfaceIdx], out inUse, out isI2c);

                    SelectedCOMInUseException = inUse;
                    EE895_I2cInterface = isI2c;
                }

                // An EE240 is found by its address; all other devices by a scan of the opened
                // interface.
                if (this.IsEE240Interface == false)
                {
                    EEHxDevice = _comm.Scan();
                }
                else
                {
                    EEHxDevice = _comm.Scan(IP);
                }

                if (_EEHxDevice == null)
                {
                    // failed to find an EEHx connected on SelectedInterface: ...
                    foreach (var interfaceName in _InterfaceList)
                    {
                        // The selected interface was already tried above.
                        if (_InterfaceList[SelectedInterfaceIdx] == interfaceName) continue;

                        bool i2c = false;
                        bool inUse = false;

                        // The "EEH310" entry uses the same open call as "EEHx"; only serial ports
                        // are opened by name.
                        if (interfaceName == "EEHx" || interfaceName == "EEH310")
                        {
                            _comm.Open(); // EEHx
                        }
                        else
                        {

                            _comm.Open(interfaceName, out inUse, out i2c);
                        }

                        if(interfaceName != "EE240")
                        {
                            EEHxDevice = _comm.Scan();
                        }
                        else
                        {
                            EEHxDevice = _comm.Scan(IP);
                        }
                         
                        // For an EE240 a second try uses the default address, which the IP setter
                        // also records.
                        if(interfaceName == "EE240" && _EEHxDevice == null)
                        {
                            IP = "http://192.168.0.64/";
                            EEHxDevice = _comm.Scan(IP);
                        }

                        // On success the selection moves to the found interface, or to the
                        // "EEH310" entry when the device is an EEH310. Assigning
                        // SelectedInterfaceIdx runs its setter, which, with the timer existing,
                        // tears down and re-runs InitMeasurement for that entry under the
                        // re-entrant lock before this loop breaks.
                        if (_EEHxDevice != null)
                        {
                            if (_EEHxDevice.Type == EEHxType.EEH310)
                            {
                                SelectedInterfaceIdx = _InterfaceList.IndexOf("EEH310");
                            }
                            else
                            {
                                SelectedInterfaceIdx = _InterfaceList.IndexOf(interfaceName);
                            }

                            // The serial flags come from the interface that answered; the EEHx and
                            // EEH310 paths leave them false.
                            SelectedCOMInUseException = inUse;
                            EE895_I2cInterface = i2c;

                            break;
                        }
                    }
                }

                if (_EEHxDevice != null)
                {
                    if (_EEHxDevice.Type == EEHxType.EE895)
                    {
                        // EE895 settings are read into the backing fields, because the setters
                        // would write them back to the device.
                        _SensorSamplingRate = _comm.GetSensorSamplingRate(_EEHxDevice);
                        NotifyPropertyChanged(nameof(SensorSamplingRate));
                        _SensorFilterCoeff = _comm.GetSensorFilterCoeff(_EEHxDevice);
                        NotifyPropertyChanged(nameof(SensorFilterCoeff));
                    }
                    else if (_EEHxDevice.Type == EEHxType.EEH310)
                    {


                        // With a live device not already in mode 3, this starts periodic
                        // measurement at 1 s with resolution 5 (3 falls in the 3–5 group, and 3 %
                        // 3 = 0).
                        EEH310MeasurementPeriode = 3;


                        // Bit 0 of the heater status selects the label.
                        if ((_comm.EEH310GetHeaterStatus(_EEHxDevice) & 0x01) != 0)
                        {
                            HeaterStatus = "Heater ON";
                        }
                        else
                        {
                            HeaterStatus = "Heater OFF";
                        }
                    }
                    else if (_EEHxDevice.Type == EEHxType.EE240)
                    {
                        // An EE240 with an empty serial number gets no plots; otherwise its lists
                        // are fetched and the plot set is rebuilt.
                        if (this._EEHxDevice.SerialNumber != "")
                        {
                            ClearPlotModels();
                            baseStation = this._comm.GetBaseStation(EEHxDevice.IP_Address);
                            transmitters = this._comm.GetTransmitters(EEHxDevice.IP_Address);
                            probes = this._comm.GetProbes(EEHxDevice.IP_Address);

                            CreatePlots(probes);
                            CreateLinesinPlotModels(transmitters, probes);
                            RedrawPlots();

                        }
                    }

                    // Marked alive so the first tick measures instead of rescanning.
                    _EEHxDevice.IsAlive = true;
                }

                // Reads the resolutions back so the UI shows what the device uses.
                ReadADResolution();
                _ChartLoggingStarted = DateTime.Now;
                // Due time 0 runs the first tick right away; later ticks re-arm themselves.
                _timer.Change(0, Timeout.Infinite);

            }
            catch
            {
                // A failure leaves no open session; the rescan command or a change of interface
                // starts a new attempt.
                TerminateMeasurement();
            }
        }

        /// <summary>
        /// Creates the actual plotlines in the plot models.
        /// This is needed as a bufffer for the assignment of the probes to the transmitters/viewmodels.
        /// Without that the lines would have to be initialised at the wrong point (Transmitter initialization)
        /// - Creates the lines which will be filled by measurement entries.
        /// </summary>
        /// <param name="transmitters"></param>
        /// <param name="probes"></param>
        private void CreateLinesinPlotModels(EE240Transmitters transmitters, EE240Probes probes)
        {
            // Without a plot set there is nothing to add lines to.
            if (ListofPlots != null)
            {
                // Each transmitter gets a battery line and an RSSI line titled "<name>-<key>",
                // e.g. "Hall-3"; each probe listed on it gets a line "<name>-<key>-<probe key>" in
                // the plot of every measurand it reports.
                foreach (var transmitter in transmitters.transmitters)              // Looping through every transmitter
                {
                    if (VisualizeTransmitterData)                                   // If visualization of Transmitter data is on - add RSSI and probes' batterie voltage
                    {
                        this.ListofPlots.Where(t => t.Title == "BatterVolt").First().Series.Add(
                        new LineSeries
                        {
                            Title = transmitter.Value.name + "-" + transmitter.Key,
                            LineStyle = LineStyle.Solid
                        });

                        this.ListofPlots.Where(t => t.Title == "RSSI-Pct").First().Series.Add(
                        new LineSeries
                        {
                            Title = transmitter.Value.name + "-" + transmitter.Key,
                            LineStyle = LineStyle.Solid
                        });
                    }
                    foreach (var probeSerNr in transmitter.Value.probes)            // Looping through every probe assigned to the transmitter
                    {
                        // A probe key listed on a transmitter but missing from the probe list gets
                        // no line.
                        foreach (var probe in probes.probes.Where(t => t.Key == probeSerNr))        // Looping through every probe in the probeStore and founding the one that is assigned to the transmitter
                        {
                            foreach (var measVal in probe.Value.MeasVals)                    // Looping through every measurement on the assigned probe
                            {
                                // First() throws if no plot carries this measurand's title, so
                                // CreatePlots must have run on the same probe list.
                                this.ListofPlots.Where(t => t.Title == ((MeasurandCodes)measVal.Key.ToInt()).ToString()).First().Series.Add(
                                new LineSeries
                                {
                                    Title = transmitter.Value.name + "-" + transmitter.Key + "-" + probe.Key,
                                    LineStyle = LineStyle.Solid
                                });
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Drops the EE240 plot set and the transmitter list and flags a rebuild; the tick and the
        /// other callers recreate both from fresh device data.
        /// </summary>
        private void ClearPlotModels()
        {
            if (transmitters != null && transmitters.transmitters != null)
            {
                // The dictionary is emptied in place, so every holder of this transmitters object
                // sees it empty.
                transmitters.transmitters.Clear();
            }
            if (ListofPlots != null)
            {
                ListofPlots.Clear();

                foreach (var plot in ListofPlots)
                {
                    plot.InvalidatePlot(true);
                }

                _ListofPlots = null;
                ListofPlots = null;
            }

            // CreatePlots clears the flag once a new set is built.
            NeedNewPlots = true;

        }
        /// <summary>
        /// The timer is stopped and the port closed under its lock, so a tick in progress finishes
        /// first and a tick waiting for the lock finds no port. Errors from closing are ignored so
        /// shutdown always completes.
        /// </summary>
        public void TerminateMeasurement()
        {
            lock (_timer)
            {
                _timer.Change(Timeout.Infinite, Timeout.Infinite);

                if (this.EEHxDevice != null)
                {
                    this.EEHxDevice = null;
                }

                // Without a session only the timer stop and the device reset apply.
                if (this._comm == null) return;

                try
                {
                    this._comm.Close();
                    this._comm.Dispose();
                }
                catch
                {
                }

                this._comm = null;
                // The chart time origin stays unset until the next session starts.
                _ChartLoggingStarted = DateTime.MinValue;
            }
        }

        /// <summary>
        /// One polling tick, run on a thread-pool thread under the device lock. It performs a
        /// pending EE895 interface toggle, connects lazily when no live device is known, reads and
        /// publishes a sample, and finally re-arms the timer. Measurement errors are swallowed so
        /// that the re-arm still runs.
        /// </summary>
        private void TimerCallback(object state)
        {
            lock (_timer)
            {
                // After TerminateMeasurement the tick does nothing and does not re-arm, so the
                // timer stays stopped.
                if (EplusE.AppHelper.IsShuttingDown() || _comm == null)
                {
                    return;
                }

                // Time spent measuring, subtracted from the next due time; it stays 0 when no
                // measurement ran.
                Int64 stopwatchResult = 0;

                try
                {
                    // EE895 UART/I2c toggle
                    if (EE895ToggleItfInProgress)
                    {
                        try
                        {
                            bool isI2c;
                            // The toggle reports which bus is now active.
                            _comm.ToggleEE895Interface(out isI2c);

                            EE895_I2cInterface = isI2c;
                        }
                        finally
                        {
                            // The flag is cleared on the UI thread even if the toggle throws, so
                            // the request does not repeat on every tick.
                            BaseApp.CheckInvokeOnUI(new Action(() => { EE895ToggleItfInProgress = false; }));
                        }


                        // A toggle tick skips measuring; stopwatchResult is still 0 here, so the
                        // full interval applies.
                        _timer.Change(Math.Max(100, _SamplingRate * 1000 - stopwatchResult), Timeout.Infinite);
                        return;
                    }

                    // Lazyloading
                    if (_EEHxDevice == null || _EEHxDevice.IsAlive == false)
                    {
                        // The I2C state is collected here and published with the other settings on
                        // the UI thread below.
                        bool i2c_ee895 = false;

                        // The scan repeats about every 1 s while no device answers, because the
                        // tick re-arms at 1000 ms without one.
                        if (this.IsEEHxInterface || this.IsEEH310Interface)
                        {
                            _comm.Open();
                            SelectedCOMInUseException = false;
                        }
                        else
                        {
                            bool inUse;
                            _comm.Open(_InterfaceList[_SelectedInterfaceIdx], out inUse, out i2c_ee895);

                            SelectedCOMInUseException = inUse;
                        }


                        if (this.IsEE240Interface == false)
                        {
                            EEHxDevice = _comm.Scan();
                        }
                        else
                        {
                            EEHxDevice = _comm.Scan(this.IP);
                        }

                        // If the current address finds no EE240, the default address is tried and
                        // stored through IP.
                        if ((this.IsEE240Interface == true && _EEHxDevice == null))
                        {
                            IP = "http://192.168.0.64/";                                // Should be the default IP of EE240
                            EEHxDevice = _comm.Scan(this.IP);
                        }

                        int sensorSamplingRate = 0;
                        int sensorFilterCoeffizient = 0;

                        

                        // Settings are read into locals here and published together on the UI
                        // thread below.
                        if (_EEHxDevice != null && _EEHxDevice.Type == EEHxType.EE895)
                        {
                            sensorSamplingRate = _comm.GetSensorSamplingRate(_EEHxDevice);
                            sensorFilterCoeffizient = _comm.GetSensorFilterCoeff(_EEHxDevice);
                        }


                        else if (_EEHxDevice != null && _EEHxDevice.Type == EEHxType.EEH310)
                        {
                            // Assigning 5 and then 4 forces a real change even when 4 is already
                            // current, so with a live device mode 4 (1 s, resolution 3) is sent to
                            // the device on every reconnect.
                            EEH310MeasurementPeriode = 5;       // Switch for changing Settings
                            EEH310MeasurementPeriode = 4;
                            if ((_comm.EEH310GetHeaterStatus(_EEHxDevice) & 0x01) != 0)
                            {
                                HeaterStatus = "Heater ON";
                            }
                            else
                            {
                                HeaterStatus = "Heater OFF";
                            }
                        }
                        else if (_EEHxDevice != null && _EEHxDevice.Type == EEHxType.EE240)
                        {
                            if (this._EEHxDevice.SerialNumber != "")
                            {
                                ClearPlotModels();
                                baseStation = this._comm.GetBaseStation(EEHxDevice.IP_Address);
                                transmitters = this._comm.GetTransmitters(EEHxDevice.IP_Address);
                                probes = this._comm.GetProbes(EEHxDevice.IP_Address);

                                CreatePlots(probes);
                                CreateLinesinPlotModels(transmitters, probes);

                                RedrawPlots();
                            }
                        }

                        // Each reconnect attempt resets every chart history and publishes the
                        // settings read above; the collections are changed on the UI thread
                        // because bound ObservableCollections must be changed on the dispatcher
                        // thread.
                        BaseApp.CheckBeginInvokeOnUI(new Action(() =>
                        {
                            HumidityMeasVals.Clear();
                            _TemperatureMeasValsCelsius.Clear();
                            _TemperatureMeasValsFahrenheit.Clear();
                            _TemperatureMeasValsKelvin.Clear();
                            CO2MeasValsMean.Clear();
                            CO2MeasValsRaw.Clear();
                            _PressureMeasValsMbar.Clear();
                            _PressureMeasValsPsi.Clear();
                            _DewPointMeasValsCelsius.Clear();
                            _DewPointMeasValsFahrenheit.Clear();
                            _DewPointMeasValsKelvin.Clear();

                            _SensorSamplingRate = sensorSamplingRate;
                            NotifyPropertyChanged(nameof(SensorSamplingRate));
                            _SensorFilterCoeff = sensorFilterCoeffizient;
                            NotifyPropertyChanged(nameof(SensorFilterCoeff));
                            EE895_I2cInterface = i2c_ee895;
                        }));
                    }

                    if (_EEHxDevice != null && _EEHxDevice.IsAlive == true)
                    {
                        // Times only the device work of this tick, for the due-time calculation.
                        Stopwatch measurementStopwatch = Stopwatch.StartNew();
                        if (_EEHxDevice.Type != EEHxType.EE240)
                        {
                            // Resolutions are read back on every sample to keep the UI in step
                            // with the device.
                            ReadADResolution();

                            double CO2PpmRaw, tempC, tempF, tempK, humidityPct;

                            DateTime cur = DateTime.Now;
                            // Whole seconds since the chart origin, rounded to the nearest second:
                            // e.g. 7600 ms gives (7600 + 500) / 1000 = 8, and 7400 ms gives 7.
                            long relativeSeconds = (long)((cur - _ChartLoggingStarted).TotalMilliseconds + 500) / 1000;

                            // Single-shot modes 16 and 17 trigger one measurement per tick;
                            // otherwise the current values are read and the single-shot flag is
                            // cleared.
                            if (_IsSingleShotMeasurement == true && this._EEH310MeasurementPeriode >= 16)
                            {
                                humidityPct = _comm.EEH310SingleShotMeasurement(_EEHxDevice, this._EEH310MeasurementPeriode, out tempC, out tempF, out tempK);
                            }
                            else
                            {
                                _IsSingleShotMeasurement = false;
                                humidityPct = _comm.GetHumidity(_EEHxDevice);
                                tempC = _comm.GetTemperature(_EEHxDevice, out tempF, out tempK);
                            }
                            // A completed humidity and temperature read re-enables the heater
                            // button.
                            if (!this.HeaterButtonEnabled)
                            {
                                this.HeaterButtonEnabled = true;
                            }
                            double CO2Ppm = _comm.GetCO2(_EEHxDevice, out CO2PpmRaw);
                            double pressureMbar = _comm.GetPressureMbar(_EEHxDevice, out double pressurePSI);
                            double dewPointC = _comm.GetDewPoint(_EEHxDevice, out double dewPointF, out double dewPointK);

                            // If the reads left the device marked not alive, the interface is
                            // closed and the device dropped, so the next tick reconnects.
                            if (_EEHxDevice.IsAlive == false)
                            {
                                _comm.Close();
                                EEHxDevice = null;
                            }

                            // Counts up while logging runs or is paused; otherwise every sample is
                            // number 1.
                            if (_IsLoggingActive || _IsLoggingPaused)
                            {
                                CurSampleNum++;
                            }
                            else
                            {
                                CurSampleNum = 1;
                            }

                            // Keeps this sample for CreateCSVLine, used by the log write below and
                            // by StartLogging and ResumeLogging.
                            _LastReadEntry = new ReadEntry(_CurSampleNum, cur, humidityPct, tempC, tempF, tempK, pressureMbar, pressurePSI,
                                CO2Ppm, CO2PpmRaw, dewPointC, dewPointF, dewPointK);
                            // Writes every sample while logging is active and the device survived
                            // the reads; the error text, or an empty string, appears in
                            // LastLogError.
                            if (_IsLoggingActive && _EEHxDevice != null && _EEHxDevice.IsAlive)
                            {
                                LastLogError = TryToWriteLogEntry(CreateCSVLine());
                            }

                            // The unit suffix is left off when no humidity value was read.
                            if (double.IsNaN(humidityPct))
                            {
                                HumidityValueAndUnit = humidityPct.ToString(_HumidityValueFormat);
                            }
                            else
                            {
                                HumidityValueAndUnit = humidityPct.ToString(_HumidityValueFormat) + " %rH";
                            }

                            // The display uses the selected unit, while the charts below receive
                            // every unit.
                            switch (_TemperatureUnitCode)
                            {
                                case 1:
                                    TemperatureValueAndUnit = tempF.ToString(_TempValueFormat);
                                    break;
                                case 2:
                                    TemperatureValueAndUnit = tempK.ToString(_TempValueFormat);
                                    break;
                                default:
                                    TemperatureValueAndUnit = tempC.ToString(_TempValueFormat);
                                    break;
                            }

                            switch (_DewpointUnitCode)
                            {
                                case 1:
                                    DewpointValueAndUnit = dewPointF.ToString(_DewPointValueFormat);
                                    break;
                                case 2:
                                    DewpointValueAndUnit = dewPointK.ToString(_DewPointValueFormat);
                                    break;
                                default:
                                    DewpointValueAndUnit = dewPointC.ToString(_DewPointValueFormat);
                                    break;
                            }

                            // CO2 has no unit choice; the raw and filtered values are shown side
                            // by side.
                            CO2ValueRaw = CO2PpmRaw.ToString(_CO2ValueFormat);
                            CO2ValueMean = CO2Ppm.ToString(_CO2ValueFormat);
                            if (_PressureUnitCode == 1)
                            {
                                PressureValueAndUnit = pressurePSI.ToString(_PressureValueFormat);
                            }
                            else
                            {
                                PressureValueAndUnit = pressureMbar.ToString(_PressureValueFormat);
                            }

                            // The chart collections are updated on the UI thread; the values are
                            // captured locals, so the posted action does not depend on later
                            // ticks.
                            BaseApp.CheckBeginInvokeOnUI(new Action(() =>
                            {
                                AddMeasurementValue
                                (
                                    relativeSeconds,
                                    tempC, tempF, tempK,
                                    humidityPct,
                                    CO2Ppm, CO2PpmRaw,
                                    pressureMbar, pressurePSI,
                                    dewPointC, dewPointF, dewPointK
                                );
                            }));
                        }
                        else if (this._EEHxDevice.Type == EEHxType.EE240)
                        {
                            // An EE240 with an empty serial number has its plots removed on the UI
                            // thread instead.
                            if (this._EEHxDevice.SerialNumber != "")
                            {
                                DateTime cur = DateTime.Now;
                                long relativeSeconds = (long)((cur - _ChartLoggingStarted).TotalMilliseconds + 500) / 1000;

                                // Base station, transmitters and probes are fetched fresh on every
                                // tick.
                                baseStation = this._comm.GetBaseStation(EEHxDevice.IP_Address);
                                transmitters = this._comm.GetTransmitters(EEHxDevice.IP_Address);
                                probes = this._comm.GetProbes(EEHxDevice.IP_Address);
                                // Rebuilds the plot set if ClearPlotModels ran since the last
                                // build, e.g. from the UI-thread branch below.
                                if (this.NeedNewPlots == true)
                                {
                                    this.ClearPlotModels();

                                    transmitters = this._comm.GetTransmitters(EEHxDevice.IP_Address); // IT is needed for some reason to recall the measurement info after a reset
                                    CreatePlots(probes);
                                    CreateLinesinPlotModels(transmitters, probes);
                                    RedrawPlots();
                                }

                                // Points are added and axes reset on the UI thread, using the
                                // lists fetched on this tick.
                                BaseApp.CheckBeginInvokeOnUI(new Action(() =>
                                {
                                    InsertDynamicValues(transmitters, probes, relativeSeconds);

                                    RedrawPlots();
                                }
                                ));

                                // Log
                                if (_IsLoggingActive)
                                {
                                    // The EE240 log line is written from the same lists as the
                                    // chart points.
                                    this.LastLogError = TryToWriteLogEntry(transmitters, probes);
                                }
                            }
                            else
                            {
                                BaseApp.CheckBeginInvokeOnUI(new Action(() =>
                                {
                                    this.ClearPlotModels();
                                }));
                            }
                        }

                        measurementStopwatch.Stop();
                        // E.g. 350 ms here makes the next due time 1650 ms at a 2 s rate.
                        stopwatchResult = measurementStopwatch.ElapsedMilliseconds;
                    }
                }
                catch
                {
                }

                // Re-armed in its own try block, so a failed measurement does not stop the
                // polling.
                try
                {
                    // Without a live device the tick retries every 1000 ms; otherwise it waits the
                    // interval minus the measuring time, but at least 100 ms, so a 1 s rate with
                    // 1200 ms of measuring gives 100 ms.
                    if (_EEHxDevice == null || _EEHxDevice.IsAlive == false)
                        _timer.Change(1000, Timeout.Infinite);
                    else
                        _timer.Change(Math.Max(100, _SamplingRate * 1000 - stopwatchResult), Timeout.Infinite);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Resets the axes and redraws every EE240 plot with a data update; EEHxDevice must be
        /// non-null, and nothing is drawn unless it is alive.
        /// </summary>
        private void RedrawPlots()
        {
            if (this.EEHxDevice.IsAlive == true)
            {
                foreach (var plot in ListofPlots)
                {
                    plot.ResetAllAxes();
                    plot.InvalidatePlot(true);
                }
            }
        }

        /// <summary>
        /// Adds one point per line at the given x in seconds: RSSI and battery per transmitter, and
        /// every measurand per assigned probe, finding plots and series by the titles
        /// CreateLinesinPlotModels gave them. A failed lookup or insert marks the device not alive,
        /// which makes the next tick reconnect and rebuild the plots.
        /// </summary>
        private void InsertDynamicValues(EEHxComm.EE240Transmitters transmitters, EE240Probes probes, long relativeSeconds)
        {
            {
                try
                {
                    // Nothing is inserted without probe data.
                    if (probes == null) return;

                    if (ListofPlots != null)
                    {
                        foreach (var transmitter in transmitters.transmitters)
                        {
                            // Transmitter points go in only while transmitter data is shown,
                            // because only then do the battery and RSSI plots exist.
                            if (VisualizeTransmitterData)
                            {
                                ((LineSeries)this.ListofPlots.FirstOrDefault(t => t.Title == "RSSI-Pct").Series.Where(t => t.Title == transmitter.Value.name + "-" + transmitter.Key).FirstOrDefault()).Points.Add(new DataPoint(relativeSeconds, transmitter.Value.rssiPct));
                                ((LineSeries)this.ListofPlots.FirstOrDefault(t => t.Title == "BatterVolt").Series.Where(t => t.Title == transmitter.Value.name + "-" + transmitter.Key).FirstOrDefault()).Points.Add(new DataPoint(relativeSeconds, transmitter.Value.voltBattery));
                            }

                            foreach (var probeSerNr in transmitter.Value.probes)
                            {
                                foreach (var probe in probes.probes.Where(t => t.Key == probeSerNr))
                                {
                                    foreach (var measVal in probe.Value.MeasVals)
                                    {
                                        // A missing plot or series makes FirstOrDefault return
                                        // null, so the cast or the Points access throws; each
                                        // measurand has its own catch.
                                        try
                                        {
                                            ((LineSeries)this.ListofPlots.FirstOrDefault(t => t.Title == ((MeasurandCodes)measVal.Key.ToInt()).ToString()).Series.Where(t => t.Title == transmitter.Value.name + "-" + transmitter.Key + "-" + probe.Key).FirstOrDefault()).Points.Add(new DataPoint(relativeSeconds, measVal.Value.Value));
                                        }
                                        catch (Exception ex)
                                        {
                                            // Each failing measurand marks the device not alive
                                            // and shows its message, and the remaining measurands
                                            // are still tried.
                                            this.EEHxDevice.IsAlive = false;
                                            MessageBox.Show(ex.Message);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    this.EEHxDevice.IsAlive = false;
                }
            }
        }
        /// <summary>
        /// Appends one sample to every unit's history on the UI thread, dropping the oldest point
        /// at the cap, and recomputes all axis bounds. NaN values are skipped, so a quantity the
        /// device did not deliver leaves its chart unchanged.
        /// </summary>
        private void AddMeasurementValue
        (
            long pRelativeSeconds,
            double pTempC, double pTempF, double pTempK,
            double pRelativeHumidity,
            double pCO2ppm, double pCO2ppmRaw,
            double pPressureMbar, double pPressurePsi,
            double pDewPointC, double pDewPointF, double pDewPointK
        )
        {
            lock (_DataLocker)
            {
                // The clear requested by an interface change happens here, before the first point
                // of the new session.
                if (_shouldClearCharts)
                {
                    HandleClearCharts(null);
                    _shouldClearCharts = false;
                }

                if (!double.IsNaN(pRelativeHumidity))
                {
                    // Removing before adding keeps at most 200 humidity points.
                    if (HumidityMeasVals.Count >= 200) HumidityMeasVals.RemoveAt(0);
                    HumidityMeasVals.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pRelativeHumidity });

                    // E.g. values 40.2 to 45.6 with offset 5 give HumidityMax = round(50.6) = 51
                    // and HumidityMin = round(35.2) = 35.
                    double humidityMax = HumidityMeasVals.Select(a => a.Value).Max();
                    double humidityMin = HumidityMeasVals.Select(a => a.Value).Min();
                    HumidityMax = (int)Math.Round((humidityMax + _HumidityOffset), 0);
                    HumidityMin = (int)Math.Round((humidityMin - _HumidityOffset), 0);
                }

                if (!double.IsNaN(pTempC))
                {
                    // Temperature and dew point remove a point only above 200, so they hold up to
                    // 201 points.
                    if (this._TemperatureMeasValsCelsius.Count > 200) this._TemperatureMeasValsCelsius.RemoveAt(0);
                    this._TemperatureMeasValsCelsius.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pTempC });
                }

                if (!double.IsNaN(pTempF))
                {
                    if (this._TemperatureMeasValsFahrenheit.Count > 200) this._TemperatureMeasValsFahrenheit.RemoveAt(0);
                    this._TemperatureMeasValsFahrenheit.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pTempF });
                }

                if (!double.IsNaN(pTempK))
                {
                    if (this._TemperatureMeasValsKelvin.Count > 200) this._TemperatureMeasValsKelvin.RemoveAt(0);
                    this._TemperatureMeasValsKelvin.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pTempK });
                }

                // The bounds follow the collection for the selected unit.
                SetTempMinMax();

                // NaN means no CO2 value yet, so the range is built only from series that received
                // a value.
                double CO2Max = double.NaN;
                double CO2Min = double.NaN;

                if (!double.IsNaN(pCO2ppm))
                {
                    if (CO2MeasValsMean.Count >= 200) CO2MeasValsMean.RemoveAt(0);
                    CO2MeasValsMean.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pCO2ppm });

                    CO2Max = CO2MeasValsMean.Select(a => a.Value).Max();
                    CO2Min = CO2MeasValsMean.Select(a => a.Value).Min();
                }
                if (!double.IsNaN(pCO2ppmRaw))
                {
                    if (CO2MeasValsRaw.Count >= 200) CO2MeasValsRaw.RemoveAt(0);
                    CO2MeasValsRaw.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pCO2ppmRaw });

                    // The range covers both series: e.g. filtered 420–480 ppm and raw 400–510 ppm
                    // with offset 50 give CO2Min 350 and CO2Max 560.
                    if (!double.IsNaN(CO2Max))
                    {
                        CO2Max = Math.Max(CO2Max, CO2MeasValsRaw.Select(a => a.Value).Max());
                    }
                    else
                    {
                        CO2Max = CO2MeasValsRaw.Select(a => a.Value).Max();
                    }

                    if (!double.IsNaN(CO2Min))
                    {
                        CO2Min = Math.Min(CO2Min, CO2MeasValsRaw.Select(a => a.Value).Min());
                    }
                    else
                    {
                        CO2Min = CO2MeasValsRaw.Select(a => a.Value).Min();
                    }
                }

                // The bounds keep their old values when neither series has data.
                if (!double.IsNaN(CO2Max) && !double.IsNaN(CO2Min))
                {
                    this.CO2Max = (int)Math.Round((CO2Max + _CO2Offset), 0);
                    this.CO2Min = (int)Math.Round((CO2Min - _CO2Offset), 0);
                }

                if (!double.IsNaN(pPressureMbar))
                {
                    if (this._PressureMeasValsMbar.Count >= 200) this._PressureMeasValsMbar.RemoveAt(0);
                    this._PressureMeasValsMbar.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pPressureMbar });
                }
                if (!double.IsNaN(pPressurePsi))
                {
                    if (this._PressureMeasValsPsi.Count >= 200) this._PressureMeasValsPsi.RemoveAt(0);
                    this._PressureMeasValsPsi.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pPressurePsi });
                }
                SetPressureMinMax();

                if (!double.IsNaN(pDewPointC))
                {
                    if (this._DewPointMeasValsCelsius.Count > 200) this._DewPointMeasValsCelsius.RemoveAt(0);
                    this._DewPointMeasValsCelsius.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pDewPointC });
                }
                if (!double.IsNaN(pDewPointF))
                {
                    if (this._DewPointMeasValsFahrenheit.Count > 200) this._DewPointMeasValsFahrenheit.RemoveAt(0);
                    this._DewPointMeasValsFahrenheit.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pDewPointF });
                }
                if (!double.IsNaN(pDewPointK))
                {
                    if (this._DewPointMeasValsKelvin.Count > 200) this._DewPointMeasValsKelvin.RemoveAt(0);
                    this._DewPointMeasValsKelvin.Add(new ChartMeasVal() { RelativeSeconds = pRelativeSeconds, Value = pDewPointK });
                }
                SetDewPointMinMax();
            }
        }

        private bool CanClearCharts(object arg)
        {
            return true;
        }

        /// <summary>
        /// Clears all chart data and EE240 line points under _DataLocker and restarts chart time at
        /// zero; AddMeasurementValue also calls it with a null argument.
        /// </summary>
        private void HandleClearCharts(object obj)
        {
            lock (_DataLocker)
            {
                _ChartLoggingStarted = DateTime.Now;
                _TemperatureMeasValsCelsius.Clear();
                _TemperatureMeasValsFahrenheit.Clear();
                _TemperatureMeasValsKelvin.Clear();
                HumidityMeasVals.Clear();
                CO2MeasValsMean.Clear();
                CO2MeasValsRaw.Clear();
                _PressureMeasValsMbar.Clear();
                _PressureMeasValsPsi.Clear();
                _DewPointMeasValsCelsius.Clear();
                _DewPointMeasValsFahrenheit.Clear();
                _DewPointMeasValsKelvin.Clear();

                // EE240 series are emptied in place, so the plots and lines stay and new points
                // start at the new origin.
                if (this.ListofPlots != null)
                {
                    foreach (var plotModel in this.ListofPlots)
                    {
                        foreach (var line in plotModel.Series)
                        {
                            ((LineSeries)line).Points.Clear();
                        }
                    }
                }

                // Lets the view reset its plots for the emptied data.
                ResetPlots();
            }
        }

        #region Plot view resetting

        private bool CanResetChart(object obj)
        {
            return true;
        }

        private bool CanResetView(object obj)
        {
            return true;
        }
        /// <summary>
        /// Expects the plot control as the command parameter and ignores any other argument. Resets
        /// that plot and every EE240 plot model, redrawing without updating data.
        /// </summary>
        private void HandleResetChart(object obj)
        {
            var plot = obj as OxyPlot.Wpf.Plot;
            if (plot == null) return;

            plot.ResetAllAxes();
            plot.InvalidatePlot(false);


            if (this.ListofPlots != null)
            {
                foreach (var plotModel in this.ListofPlots)
                {
                    plotModel.ResetAllAxes();
                    plotModel.InvalidatePlot(false);
                }
            }
        }

        private void HandleResetView(object obj)
        {
            ResetPlots();

        }

        #endregion

        #endregion
        #region startup / shutdown

        /// <summary>
        /// Starts the first session once the view begins loading. InitMeasurement is queued at
        /// background dispatcher priority, so loading and rendering finish before device access
        /// starts.
        /// </summary>
        public override void OnViewLoading()
        {
            Trace.TraceInformation("MeasurementVM - OnViewLoading()");
            base.OnViewLoading();

            DispatcherHelper.RunAsync(() =>
            {
                InitMeasurement();
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        public override void OnViewLoaded()
        {
            Trace.TraceInformation("MeasurementVM - OnViewLoaded()");
            base.OnViewLoaded();
        }

        /// <summary>
        /// Asks before quitting while logging is active; on yes, or when not logging, stops the
        /// session and returns true to allow closing.
        /// </summary>
        public bool AskClosing()
        {
            if (_IsLoggingActive)
            {
                if (!MBoxManager.AskYesNo("Logging is active" + Environment.NewLine + "Exiting the application will stop logging", "Really quit application?"))
                {
                    return false;
                }
            }

            TerminateMeasurement();
            return true;
        }

        #endregion

        #region Local helper methods

        /// <summary>
        /// Sets the temperature axis bounds from the selected unit's collection plus _TempOffset;
        /// an empty collection leaves them unchanged.
        /// </summary>
        private void SetTempMinMax()
        {
            if (_TemperatureMeasVals.Count == 0) return;

            double TempMax = _TemperatureMeasVals.Select(a => a.Value).Max();
            double TempMin = _TemperatureMeasVals.Select(a => a.Value).Min();
            // Math.Round without a mode rounds halves to even: 26.5 becomes 26, while 27.5 becomes
            // 28.
            this.TempMax = (int)Math.Round((TempMax + _TempOffset), 0);
            this.TempMin = (int)Math.Round((TempMin - _TempOffset), 0);
        }

        /// <summary>
        /// Same rule for dew point, with a margin of 1.
        /// </summary>
        private void SetDewPointMinMax()
        {
            if (_DewpointMeasVals.Count == 0) return;

            double DewpointMax = _DewpointMeasVals.Select(a => a.Value).Max();
            double DewpointMin = _DewpointMeasVals.Select(a => a.Value).Min();
            this.DewpointMax = (int)Math.Round((DewpointMax + _DewPointOffset), 0);
            this.DewpointMin = (int)Math.Round((DewpointMin - _DewPointOffset), 0);
        }
        /// <summary>
        /// Same rule for pressure with _PressureOffset; e.g. 1001.2 to 1013.7 mbar gives an axis
        /// from 996 to 1019.
        /// </summary>
        private void SetPressureMinMax()
        {
            if (_PressureMeasVals.Count == 0) return;

            double Max = _PressureMeasVals.Select(a => a.Value).Max();
            double Min = _PressureMeasVals.Select(a => a.Value).Min();
            this.PressureMax = (int)Math.Round((Max + _PressureOffset), 0);
            this.PressureMin = (int)Math.Round((Min - _PressureOffset), 0);
        }

        /// <summary>
        /// Delegates to the view when it is a MeasurementView; with no such view attached, nothing
        /// happens.
        /// </summary>
        private void ResetPlots()
        {
            var view = this.TheView as MeasurementView;
            if (view != null) view.ResetPlots();
        }

        /// <summary>
        /// Pairs the current device with the last reading; when no device is known, a new empty
        /// EEHxDevice is used so a line can still be built.
        /// </summary>
        private CSVLine CreateCSVLine()
        {
            return new CSVLine(_EEHxDevice ?? new EEHxDevice(), _LastReadEntry);
        }
        #endregion
    }
}
