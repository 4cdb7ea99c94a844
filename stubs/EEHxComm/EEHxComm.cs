// Stand-in for the EEHxComm device library. It talks to no hardware and no network: it simulates
// one sensor and, at one IP address, one EE240 base station. The environment variables named in
// the README set the sensor's type, the interface it sits on, its base readings and the station's
// address.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;

namespace EEHxComm
{
    public enum EEHxType
    {
        None,
        EE895,
        EEH310,
        EE240
    }

    public enum MeasurandCodes
    {
        Temperature = 1,
        RelativeHumidity = 2,
        CO2 = 3
    }

    public class EEHxDevice
    {
        public EEHxType Type { get; set; }
        public string TypeForDisplay { get; set; }
        public string SerialNumber { get; set; }
        public bool RHAvailable { get; set; }
        public bool IsAlive { get; set; }
        public string IP_Address { get; set; }
    }

    public class EE240BaseStation
    {
    }

    public class EE240Transmitter
    {
        public string name { get; set; }
        public int alertCode { get; set; }
        public string devType { get; set; }
        public double voltBattery { get; set; }
        public double voltE2Bus { get; set; }
        public long upTime { get; set; }
        public int rssiPct { get; set; }
        public int rssiVal { get; set; }
        public int ataiRetries { get; set; }
        public int totalTxDur { get; set; }
        public int age { get; set; }
        public int updateIntervalSecs { get; set; }
        /// <summary>Serial numbers of the probes on this transmitter.</summary>
        public List<string> probes { get; set; } = new List<string>();
    }

    public class EE240Transmitters
    {
        /// <summary>Transmitters by serial number.</summary>
        public Dictionary<string, EE240Transmitter> transmitters { get; set; } = new Dictionary<string, EE240Transmitter>();
    }

    public class EE240MeasVal
    {
        public double Value { get; set; }
    }

    public class EE240Probe
    {
        public int AlertCode { get; set; }
        public string ProbeType { get; set; }
        public string ProbeSubType { get; set; }
        /// <summary>Values by measurand code (MeasurandCodes as a number).</summary>
        public Dictionary<string, EE240MeasVal> MeasVals { get; set; } = new Dictionary<string, EE240MeasVal>();
    }

    public class EE240Probes
    {
        /// <summary>Probes by serial number.</summary>
        public Dictionary<string, EE240Probe> probes { get; set; } = new Dictionary<string, EE240Probe>();
    }

    public class EEHxComm : IDisposable
    {
        private static readonly Random _Random = new Random();
        private static readonly DateTime _Started = DateTime.Now;

        private readonly EEHxType _SimType = ReadEnv("EEHX_SIM_TYPE", EEHxType.EE895);
        private readonly string _SimInterface = Environment.GetEnvironmentVariable("EEHX_SIM_INTERFACE") ?? "EEHx";
        private readonly string _SimIP = Environment.GetEnvironmentVariable("EEHX_SIM_IP") ?? "http://127.0.0.1/";
        private readonly double _SimTempC = ReadEnv("EEHX_SIM_TEMP", 22.5);
        private readonly double _SimRH = ReadEnv("EEHX_SIM_RH", 45.0);
        private readonly double _SimCO2 = ReadEnv("EEHX_SIM_CO2", 600.0);
        private readonly double _SimPressureMbar = ReadEnv("EEHX_SIM_PRESSURE", 1013.25);

        private string _OpenInterface;
        private bool _IsI2c;
        private int _SamplingRate = 15;
        private int _FilterCoeff = 4;
        private readonly Dictionary<string, byte> _Resolution = new Dictionary<string, byte>() { { "T", 5 }, { "H", 5 } };
        private int _HeaterStatus;

        private static T ReadEnv<T>(string name, T fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value)) return fallback;
            if (typeof(T).IsEnum) return (T)Enum.Parse(typeof(T), value, true);
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The base value with up to 0.5 % of noise.
        /// </summary>
        private static double Vary(double value)
        {
            lock (_Random)
            {
                return value * (1 + (_Random.NextDouble() - 0.5) / 100);
            }
        }

        /// <summary>
        /// Opens the "EEHx" interface.
        /// </summary>
        public void Open()
        {
            _OpenInterface = "EEHx";
        }

        /// <summary>
        /// Opens a COM port; inUse when another program holds it.
        /// </summary>
        public void Open(string port, out bool inUse, out bool isI2c)
        {
            inUse = false;
            isI2c = _IsI2c;
            try
            {
                using (SerialPort serialPort = new SerialPort(port))
                {
                    serialPort.Open();
                }
            }
            catch (UnauthorizedAccessException)
            {
                inUse = true;
            }
            catch (Exception)
            {
            }
            _OpenInterface = inUse ? null : port;
        }

        public void Close()
        {
            _OpenInterface = null;
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// The simulated sensor when it sits on the open interface, else null: an EE895 on its
        /// configured interface, an EEH310 on "EEHx". A base station is found only by Scan(ip).
        /// </summary>
        public EEHxDevice Scan()
        {
            bool found = _SimType == EEHxType.EE895 ? _OpenInterface == _SimInterface : _SimType == EEHxType.EEH310 && _OpenInterface == "EEHx";
            if (!found) return null;

            return new EEHxDevice()
            {
                Type = _SimType,
                TypeForDisplay = _SimType.ToString(),
                SerialNumber = "SIM" + (int)_SimType,
                RHAvailable = _SimType == EEHxType.EEH310,
                IsAlive = true
            };
        }

        /// <summary>
        /// The simulated base station at its address; null at any other.
        /// </summary>
        public EEHxDevice Scan(string ip)
        {
            if (ip != _SimIP) return null;

            return new EEHxDevice()
            {
                Type = EEHxType.EE240,
                TypeForDisplay = "EE240",
                SerialNumber = "SIM240",
                IsAlive = true,
                IP_Address = ip
            };
        }

        public double GetHumidity(EEHxDevice device)
        {
            return device.RHAvailable ? Vary(_SimRH) : double.NaN;
        }

        public double GetTemperature(EEHxDevice device, out double tempF, out double tempK)
        {
            double tempC = Vary(_SimTempC);
            tempF = tempC * 1.8 + 32;
            tempK = tempC + 273.15;
            return tempC;
        }

        public double GetCO2(EEHxDevice device, out double co2Raw)
        {
            if (device.Type != EEHxType.EE895)
            {
                co2Raw = double.NaN;
                return double.NaN;
            }
            co2Raw = Vary(_SimCO2);
            return Vary(_SimCO2);
        }

        public double GetPressureMbar(EEHxDevice device, out double pressurePsi)
        {
            double pressureMbar = device.Type == EEHxType.EE895 ? Vary(_SimPressureMbar) : double.NaN;
            pressurePsi = pressureMbar * 0.0145038;
            return pressureMbar;
        }

        /// <summary>
        /// Magnus formula over water from the base temperature and humidity.
        /// </summary>
        public double GetDewPoint(EEHxDevice device, out double dewPointF, out double dewPointK)
        {
            double dewPointC = double.NaN;
            if (device.RHAvailable)
            {
                double gamma = Math.Log(Vary(_SimRH) / 100) + 17.62 * _SimTempC / (243.12 + _SimTempC);
                dewPointC = 243.12 * gamma / (17.62 - gamma);
            }
            dewPointF = dewPointC * 1.8 + 32;
            dewPointK = dewPointC + 273.15;
            return dewPointC;
        }

        public int GetSensorSamplingRate(EEHxDevice device)
        {
            return _SamplingRate;
        }

        public bool SetSensorSamplingRate(EEHxDevice device, int samplingRate)
        {
            _SamplingRate = samplingRate;
            return true;
        }

        public int GetSensorFilterCoeff(EEHxDevice device)
        {
            return _FilterCoeff;
        }

        public bool SetSensorFilterCoeff(EEHxDevice device, int filterCoeff)
        {
            _FilterCoeff = filterCoeff;
            return true;
        }

        /// <summary>
        /// measurand is "T" for temperature or "H" for humidity.
        /// </summary>
        public byte GetSensorResolution(EEHxDevice device, string measurand)
        {
            return _Resolution[measurand];
        }

        public void SetSensorResolution(EEHxDevice device, byte resolution, string measurand)
        {
            _Resolution[measurand] = resolution;
        }

        public void ToggleEE895Interface(out bool isI2c)
        {
            _IsI2c = !_IsI2c;
            isI2c = _IsI2c;
        }

        public void EEH310TurnHeaterOn(EEHxDevice device, int heaterCurrent)
        {
            _HeaterStatus = 0x01;
        }

        public void EEH310TurnHeaterOff(EEHxDevice device)
        {
            _HeaterStatus = 0x00;
        }

        /// <summary>
        /// Bit 0 is set while the heater is on.
        /// </summary>
        public int EEH310GetHeaterStatus(EEHxDevice device)
        {
            return _HeaterStatus;
        }

        public bool EEH310SetMeasuringIntervall(EEHxDevice device, double intervall)
        {
            return device.Type == EEHxType.EEH310;
        }

        public bool EEH310StartPeriodicMeasurement(EEHxDevice device, int periode)
        {
            return device.Type == EEHxType.EEH310;
        }

        /// <summary>
        /// One humidity and temperature read; the humidity is returned.
        /// </summary>
        public double EEH310SingleShotMeasurement(EEHxDevice device, int periode, out double tempC, out double tempF, out double tempK)
        {
            tempC = GetTemperature(device, out tempF, out tempK);
            return GetHumidity(device);
        }

        public EE240BaseStation GetBaseStation(string ip)
        {
            return new EE240BaseStation();
        }

        /// <summary>
        /// Two transmitters, each with one probe.
        /// </summary>
        public EE240Transmitters GetTransmitters(string ip)
        {
            EE240Transmitters result = new EE240Transmitters();
            int upTime = (int)(DateTime.Now - _Started).TotalSeconds;
            for (int i = 1; i <= 2; i++)
            {
                result.transmitters.Add("T00" + i, new EE240Transmitter()
                {
                    name = "Transmitter " + i,
                    devType = "EE244",
                    voltBattery = Vary(3.6),
                    voltE2Bus = Vary(5.0),
                    upTime = upTime,
                    rssiPct = (int)Vary(70 + 10 * i),
                    rssiVal = -40 - 10 * i,
                    totalTxDur = upTime / 10,
                    updateIntervalSecs = 10,
                    probes = new List<string>() { "P00" + i }
                });
            }
            return result;
        }

        /// <summary>
        /// P001 measures temperature and humidity, P002 temperature and CO2.
        /// </summary>
        public EE240Probes GetProbes(string ip)
        {
            EE240Probes result = new EE240Probes();
            EE240Probe probe1 = new EE240Probe() { ProbeType = "HTP", ProbeSubType = "1" };
            probe1.MeasVals.Add(((int)MeasurandCodes.Temperature).ToString(), new EE240MeasVal() { Value = Vary(_SimTempC) });
            probe1.MeasVals.Add(((int)MeasurandCodes.RelativeHumidity).ToString(), new EE240MeasVal() { Value = Vary(_SimRH) });
            result.probes.Add("P001", probe1);

            EE240Probe probe2 = new EE240Probe() { ProbeType = "CO2", ProbeSubType = "1" };
            probe2.MeasVals.Add(((int)MeasurandCodes.Temperature).ToString(), new EE240MeasVal() { Value = Vary(_SimTempC) });
            probe2.MeasVals.Add(((int)MeasurandCodes.CO2).ToString(), new EE240MeasVal() { Value = Vary(_SimCO2) });
            result.probes.Add("P002", probe2);
            return result;
        }
    }
}
