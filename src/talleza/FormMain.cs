using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using App.Encoding;
using Base64Utilities;
using BinaryRecords;
using DeviceConfig;
using Logging;
using ModbusSerial;
using Newtonsoft.Json.Linq;
using PayloadUpload;
using SaveData;
using SettingKeys;
using ThreadSafeUi;

namespace talleza
{
    /// <summary>
    /// Main window. Timer threads poll a Modbus device over serial, buffer samples in sampleArray,
    /// draw them on the chart, and compute statistics and a flow rate. It receives registration
    /// upload results through IUploadCallback.
    /// </summary>
    public class FormMain : Form, PayloadUploader.IUploadCallback
    {
        /// <summary>
        /// Win32 message numbers for window creation, window destruction and hotkey presses.
        /// </summary>
        private const int WmCreate = 0x0001;
        private const int WmDestroy = 0x0002;
        private const int WmHotKey = 0x0312;
        private const int HotKeyAddSingle = 203009;
        private const int HotKeySaveSingle = 203010;

        private static readonly string uploadBaseUrl = Properties.Settings.Default.UploadUrl;

        //version
        private string cardVersion;
        private string configUnit;

        //state
        private bool isPaused;
        private bool isClosing;
        private int lastLogTick;

        //readValue
        private int cacheReadValueFail;
        private int cacheReadValueSpeedFail;

        //rate
        private bool rateResetPending;
        private DateTime rateStartTime;

        //timer
        private System.Timers.Timer timerBase;
        private System.Timers.Timer timerReadValue;
        private System.Timers.Timer timerDrawChart;
        private System.Timers.Timer timerAutoScale;
        private System.Timers.Timer timerStatistics;

        //component
        private FormSingle formSingle;
        private SaveHeader deviceHeader;
        private PackedRecord currentRecord;
        private FlowSettings flowSettings;
        private List<long> sampleArray;
        /// <summary>
        /// Guards sampleArray, which the read timer, draw timer and UI thread all change.
        /// </summary>
        private readonly object sampleLock = new object();
        private ulong sampleGroupFront;
        private int unitIndex;
        private int digitsIndex;
        private string deviceCode;
        private int sampleRate;
        private int originValue;
        private string statusText;
        private string conditionText;
        /// <summary>
        /// Advanced by the draw timer and reset to zero by the read timer and UI handlers.
        /// </summary>
        private volatile int drawPointIndex;
        private bool autoScaleEnabled;
        private bool isDecimated;
        private bool isRecording;
        private StatLogger recorder;

        //axis
        private long axisYBase;
        private long axisYStep;
        private long axisXBase;
        private long axisXStep;
        private long cachedAxisYBase;
        private long cachedAxisYStep;

        private bool isReadOk;
        private string recordFilePath;

        //registration
        private int registrationCodeA;
        private int registrationCodeB;
        private string registrationDate;
        private long registrationSerial;

        private System.ComponentModel.IContainer components;
        private Chart FmChart;
        private Button buttonYZoomIn;
        private Button buttonYZoomOut;
        private Button buttonYDown;
        private Button buttonYUp;
        private Button buttonXZoomIn;
        private Button buttonXZoomOut;
        private Button buttonXBack;
        private Button buttonXForward;
        private CheckBox checkBoxPause;
        private Button buttonRecord;
        private Label labelRecordTime;
        private TextBox textBoxAddr;
        private Button buttonConnect;
        private Label labelConnectionStatus;
        private Label labelAddr;
        private ComboBox comboBoxParity;
        private Label labelParity;
        private ComboBox comboBoxBaud;
        private Label labelBaud;
        private Label labelPort;
        private ComboBox comboBoxPort;
        private Label labelTipsLog;
        private Button buttonAutoScale;
        private CheckBox checkBoxAutoScale;
        private Label labelValueTitle;
        private Label labelMinTitle;
        private TextBox textBoxValue;
        private TextBox textBoxMin;
        private Label labelMaxTitle;
        private TextBox textBoxMax;
        private TextBox textBoxAverage;
        private Label labelAverageTitle;
        private Button buttonClearChart;
        private Button buttonResetAxisX;
        private ComboBox comboBoxChartType;
        private CheckBox checkBoxMarker;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabelConditionTitle;
        private ToolStripStatusLabel statusLabelCondition;
        private ToolStripStatusLabel statusSeparator2;
        private ToolStripStatusLabel statusLabelSpecTitle;
        private ToolStripStatusLabel statusLabelSpec;
        private ToolStripStatusLabel statusSeparator3;
        private ToolStripStatusLabel statusLabelRateTitle;
        private ToolStripStatusLabel statusLabelRate;
        private ToolStripStatusLabel statusSeparator4;
        private ToolStripStatusLabel statusLabelOriginTitle;
        private ToolStripStatusLabel statusLabelOrigin;
        private Label labelStatusText;
        private Button buttonRegister;
        private Button buttonUpdate;
        private TextBox textBoxStdDev;
        private Label labelStdDevTitle;
        private ToolStripStatusLabel statusSeparator5;
        private ToolStripStatusLabel statusLabelFailTitle;
        private ToolStripStatusLabel statusLabelFail;
        private RadioButton radioPerHour;
        private RadioButton radioPerSecond;
        private TextBox textBoxFlowRate;
        private Button buttonResetRate;
        private CheckBox checkBoxHoldRate;
        private Label labelRateTime;
        private Label labelRateUnit;
        private Button buttonResetDevice;
        private Button buttonSetDeviceCode;
        private ToolStripStatusLabel statusLabelKindTitle;
        private ToolStripStatusLabel statusLabelKind;
        private ToolStripStatusLabel statusSeparator1;
        private Button buttonAddSingle;

        /// <summary>
        /// Order matters. Controls must exist before anything touches them, sampleArray must exist
        /// before the timers start, and the chart series must exist before the draw timer adds to
        /// it. CheckUpdate may wait for an external updater and so hold up construction.
        /// </summary>
        public FormMain()
        {
            cardVersion = "";
            configUnit = "";
            rateResetPending = true;
            rateStartTime = DateTime.Now;

            InitializeComponent();
            ApplyPendingUpdate();
            CheckUpdate(false);
            LoadVersionInfo();
            SetReadValue();
            InitSettings();
            InitPorts();
            SetDrawChart();
            InitTimer();
            comboBoxChartType.SelectedIndex = 0;
            checkBoxMarker.Checked = false;
        }

        /// <summary>
        /// Resets all per-device state. A null header makes the read timer fetch it again on its
        /// next tick.
        /// </summary>
        private void SetReadValue()
        {
            cacheReadValueFail = 0;
            cacheReadValueSpeedFail = 0;
            drawPointIndex = 0;
            sampleGroupFront = 0;
            sampleRate = 0;
            unitIndex = 0;
            digitsIndex = 0;
            deviceCode = "";
            originValue = 0;
            statusText = "";
            conditionText = "";
            lock (sampleLock)
                sampleArray = new List<long>();
            isReadOk = false;
            isDecimated = true;
            deviceHeader = null;
        }

        private void LoadVersionInfo()
        {
            try
            {
                if (File.Exists(KeyLookup.Get(224)))
                {
                    JObject info = JObject.Parse(File.ReadAllText(KeyLookup.Get(224)));
                    cardVersion = info.GetValue(KeyLookup.Get(244)).ToString();
                    configUnit = info.GetValue(KeyLookup.Get(258)).ToString();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// System.Timers.Timer fires on thread-pool threads. Every timer except timerBase has
        /// AutoReset off and restarts itself at the end of its handler, so its ticks never overlap
        /// and the period is the interval plus the handler's run time.
        /// </summary>
        private void InitTimer()
        {
            timerBase = new System.Timers.Timer();
            timerBase.AutoReset = true;
            timerBase.Interval = 250;
            timerBase.Elapsed += TimerBase_Elapsed;
            timerBase.Start();

            timerReadValue = new System.Timers.Timer();
            timerReadValue.AutoReset = false;
            timerReadValue.Interval = 5;
            timerReadValue.Elapsed += TimerReadValue_Elapsed;
            timerReadValue.Start();

            timerDrawChart = new System.Timers.Timer();
            timerDrawChart.AutoReset = false;
            timerDrawChart.Interval = 5;
            timerDrawChart.Elapsed += TimerDrawChart_Elapsed;
            timerDrawChart.Start();

            timerAutoScale = new System.Timers.Timer();
            timerAutoScale.AutoReset = false;
            timerAutoScale.Interval = 1000;
            timerAutoScale.Elapsed += TimerAutoScale_Elapsed;
            timerAutoScale.Start();

            timerStatistics = new System.Timers.Timer();
            timerStatistics.AutoReset = false;
            timerStatistics.Interval = 250;
            timerStatistics.Elapsed += TimerStatistics_Elapsed;
            timerStatistics.Start();
        }

        private void TimerStatistics_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (isClosing)
                return;

            if (ModbusSerialService.IsPortOpen() && !isPaused)
                RefreshStatistics();

            timerStatistics.Start();
        }

        private void TimerBase_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (isClosing)
                return;

            // Clears the log line after 1.5 s without a new message. Unchecked int subtraction
            // stays correct across a TickCount wrap.
            if (Environment.TickCount - lastLogTick >= 1500)
                LogEvent("");

            if (ModbusSerialService.IsPortOpen())
            {
                if (isRecording)
                    ThreadSafeControls.SetControlText(labelRecordTime, FormatElapsedTime(recorder.GetStartTime()));

                ThreadSafeControls.SetForeColor(labelConnectionStatus, isReadOk ? Color.Green : Color.Red);
            }
        }

        private void TimerAutoScale_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (isClosing)
                return;

            if (ModbusSerialService.IsPortOpen() && autoScaleEnabled && !isPaused)
                FmChart.Invoke(new Action(() => { AutoScaleAxisY(); }));

            timerAutoScale.Start();
        }

        private void TimerReadValue_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (isClosing)
                return;

            if (ModbusSerialService.IsPortOpen() && !isPaused)
            {
                try
                {
                    // Checked before reading, so no sample past the report time reaches the file.
                    if (isRecording && DateTime.Now >= recorder.GetReportTime())
                    {
                        StopRecording();
                    }
                    else if (deviceHeader == null)
                    {
                        // Clears samples from any previous device before its header is read again.
                        SetReadValue();
                        ThreadSafeControls.SafeSleep(5);
                        ushort[] headerWords = ModbusSerialService.ReadInputRegisters(SaveHeader.HeaderAddress, (ushort)SaveHeader.WordCount);
                        if (headerWords != null && headerWords.Length == SaveHeader.WordCount)
                        {
                            deviceHeader = new SaveHeader();
                            deviceHeader.LoadFromWords(headerWords);
                        }
                    }
                    else
                    {
                        // A default header uses the long record layout; any other header uses the
                        // short layout.
                        int expectedLength = deviceHeader.IsDefault() ? PackedRecord.WordCountLong : PackedRecord.WordCountShort;
                        ushort[] data = ModbusSerialService.ReadInputRegisters(PackedRecord.RecordAddress, (ushort)expectedLength);
                        if (data == null)
                        {
                            cacheReadValueFail++;
                            cacheReadValueSpeedFail++;
                            statusStrip.Invoke(new Action(() => { statusLabelFail.Text = cacheReadValueSpeedFail.ToString(); }));
                            // After 200 failed reads in a row the header is dropped, so the next
                            // tick re-reads it and resets all state. With a 5 ms interval this
                            // takes at least a second.
                            if (cacheReadValueFail >= 200)
                            {
                                cacheReadValueFail = 0;
                                isReadOk = false;
                                deviceHeader = null;
                            }
                        }
                        else if (data.Length == expectedLength)
                        {
                            cacheReadValueFail = 0;
                            cacheReadValueSpeedFail = 0;
                            isReadOk = true;
                            currentRecord = new PackedRecord();
                            currentRecord.Parse(data, deviceHeader);

                            int cardUnit = deviceHeader.IsDefault() ? currentRecord.GetUnit() : currentRecord.GetSequence();
                            int cardDigits = deviceHeader.IsDefault() ? currentRecord.GetDigits() : currentRecord.GetSequence();

                            // A change in rate, unit, digits, origin or condition makes the
                            // buffered samples scale differently. Recording stops and the buffer
                            // restarts before the new settings are taken.
                            if (sampleRate != currentRecord.GetRate() || unitIndex != cardUnit || digitsIndex != cardDigits ||
                                originValue != currentRecord.GetOrigin() || !conditionText.Equals(currentRecord.FormatConditionBits()))
                            {
                                if (isRecording)
                                    StopRecording();

                                lock (sampleLock)
                                    sampleArray.Clear();
                                sampleRate = currentRecord.GetRate();
                                unitIndex = cardUnit;
                                digitsIndex = cardDigits;
                                originValue = currentRecord.GetOrigin();
                                conditionText = currentRecord.FormatConditionBits();
                                sampleGroupFront = 0;
                                drawPointIndex = 0;

                                if (deviceHeader.IsDefault())
                                {
                                    // Holding registers 17–18 hold the device code as 4 big-endian
                                    // bytes. The last two bytes of mData stay zero and are trimmed
                                    // off with the trailing NULs.
                                    data = ModbusSerialService.ReadHoldingRegisters(17, 2);
                                    if (data != null)
                                    {
                                        var mData = new byte[6];
                                        mData[0] = (byte)(data[0] >> 8 & 0xff);
                                        mData[1] = (byte)(data[0] & 0xff);
                                        mData[2] = (byte)(data[1] >> 8 & 0xff);
                                        mData[3] = (byte)(data[1] & 0xff);

                                        deviceCode = System.Text.Encoding.GetEncoding(KeyLookup.Get(270))
                                                                 .GetString(mData).TrimEnd('\0').Trim();
                                    }
                                }
                                else
                                    deviceCode = "";

                                ResetAxisX();
                                // Zero forces UpdateAxisYLabels to rebuild so the labels pick up
                                // the new unit and digits even when base and step are unchanged.
                                cachedAxisYStep = 0;
                                UpdateAxisYLabels();
                                statusStrip.Invoke(new Action(() =>
                                {
                                    statusLabelRate.Text = sampleRate.ToString();
                                    statusLabelOrigin.Text = originValue.ToString();
                                    statusLabelSpec.Text = PackedRecord.GetLabel(deviceHeader, unitIndex, digitsIndex, deviceCode, configUnit);
                                    statusLabelCondition.Text = conditionText + (currentRecord.IsActive()
                                                                     ? KeyLookup.Get(296)
                                                                     : KeyLookup.Get(288));
                                    statusLabelKind.Text = deviceHeader.DescribeKind();
                                }));

                                // A null value makes the coefficients be read again for the new
                                // configuration.
                                flowSettings = null;
                            }

                            //read newest
                            if (currentRecord.GetValue() == PackedRecord.OverRange)
                            {
                                lock (sampleLock)
                                    sampleArray.Clear();
                                sampleGroupFront = 0;
                                drawPointIndex = 0;
                            }
                            else
                            {
                                // The token counts samples on the device, so its distance from the
                                // last token gives the number of new samples. Gaps longer than the
                                // record's entries are filled with the last known value, and then
                                // the buffered entries are added oldest first; index 0 is the
                                // newest. For example, a gap of 25 with 20 entries adds 5 copies,
                                // then entries 19 down to 0.
                                if (sampleArray.Count != 0)
                                {
                                    var sampleCount = (int)GetCircleDistance(currentRecord.GetToken());
                                    var sampleLast = sampleArray.Last();
                                    statusText = currentRecord.FormatHalfStatus();
                                    var i = 0;
                                    if (sampleCount > PackedRecord.EntryCount)
                                    {
                                        for (var j = 0; j < sampleCount - PackedRecord.EntryCount; j++)
                                        {
                                            SetSampleData(sampleLast);
                                            i++;
                                        }
                                    }

                                    sampleCount -= i;

                                    for (var j = 0; j < sampleCount; j++) SetSampleData(currentRecord.GetEntries()[sampleCount - j - 1]);
                                }
                                else
                                {
                                    // The first sample after a clear has no earlier token to
                                    // measure from, so only the current value is taken.
                                    SetSampleData(currentRecord.GetValue());
                                }

                                // Saved after the append so the next distance counts from this
                                // record.
                                sampleGroupFront = currentRecord.GetToken();
                            }
                        }

                        // Coefficients apply only to a header with ModeNone and KindZero, and
                        // their address depends on the record's sequence. A failed or invalid read
                        // leaves flowSettings null, so the read is tried again on the next tick.
                        if (deviceHeader != null && currentRecord != null && flowSettings == null &&
                            deviceHeader.GetMode() == SaveHeader.ModeNone && deviceHeader.GetKind() == SaveHeader.KindZero)
                        {
                            // Forces the rate reset write below once the settings are known, and
                            // stops the rate clock until it succeeds.
                            rateResetPending = true;
                            rateStartTime = DateTime.MinValue;
                            ushort settingAddress = currentRecord.GetSequence() == PackedRecord.SequenceTwo
                                ? FlowSettings.SequenceTwoAddress
                                : FlowSettings.DefaultAddress;
                            ThreadSafeControls.SafeSleep(5);
                            ushort[] settingWords = ModbusSerialService.ReadHoldingRegisters(settingAddress, (ushort)FlowSettings.WordCount);

                            if (settingWords != null)
                            {
                                flowSettings = new FlowSettings();
                                if (!flowSettings.LoadFromWords(settingWords))
                                    flowSettings = null;
                            }
                        }

                        // The write is tried again on every tick until the device accepts it. Only
                        // then is rateResetPending cleared and the rate shown.
                        if (rateResetPending && deviceHeader != null &&
                            deviceHeader.GetMode() == SaveHeader.ModeNone && deviceHeader.GetKind() == SaveHeader.KindZero)
                        {
                            ThreadSafeControls.SafeSleep(5);
                            if (ModbusSerialService.WriteHoldingRegisters(12288, new ushort[] { 17736, 33924, 31611, 0 }))
                                rateResetPending = false;
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Pausing or closing the port drops the header. The next active tick then runs
                // SetReadValue, so resuming always starts with an empty buffer and chart.
                deviceHeader = null;
            }

            // Restarted on every path, including caught exceptions, so polling stops only when
            // closing.
            timerReadValue.Start();
        }

        /// <summary>
        /// Every sample goes to the buffer. When recording with a positive throttle limit, the file
        /// gets one only if that many seconds have passed since the last write.
        /// </summary>
        private void SetSampleData(long value)
        {
            lock (sampleLock)
                sampleArray.Add(value);
            if (isRecording)
            {
                if (recorder.IsThrottleEnabled() && recorder.GetThrottleLimit() > 0)
                {
                    if ((DateTime.Now - recorder.GetLastEmitTime()).TotalSeconds >= recorder.GetThrottleLimit())
                        recorder.RecordSample(value, statusText);
                }
                else
                    recorder.RecordSample(value, statusText);
            }
        }

        /// <summary>
        /// Hours do not wrap at 24: 3725 s gives 01, 02, 05, and 90000 s gives 25 hours.
        /// </summary>
        private string FormatElapsedTime(DateTime time)
        {
            int timeDiff = (int)(DateTime.Now - time).TotalSeconds;
            int hours = timeDiff / 60 / 60;
            int minutes = timeDiff / 60 % 60;
            int seconds = timeDiff % 60;
            return hours.ToString().PadLeft(2, '0') + KeyLookup.Get(304)
                + minutes.ToString().PadLeft(2, '0') + KeyLookup.Get(304)
                + seconds.ToString().PadLeft(2, '0');
        }

        /// <summary>
        /// drawPointIndex 0 means a fresh start, so the series is emptied before drawing resumes.
        /// </summary>
        private void TimerDrawChart_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (isClosing)
                return;

            if (ModbusSerialService.IsPortOpen() && !isPaused)
            {
                try
                {
                    if (drawPointIndex == 0)
                        ClearChartPoint(FmChart);

                    var pointCount = sampleArray.Count;
                    if (pointCount > drawPointIndex)
                    {
                        // When more than a record's worth of points is waiting, all but that many
                        // are drawn in one batch to catch up. Otherwise one point is drawn per
                        // tick. When decimated, only every 10th sample is drawn.
                        var countIndex = pointCount - drawPointIndex - 1;
                        if (countIndex > PackedRecord.EntryCount)
                        {
                            var listData = new List<long>();
                            lock (sampleLock)
                                for (var i = 0; i < countIndex - PackedRecord.EntryCount; i++)
                                {
                                    if (drawPointIndex < sampleArray.Count)
                                    {
                                        listData.Add(sampleArray[drawPointIndex]);
                                        drawPointIndex += isDecimated ? 10 : 1;
                                    }
                                }

                            AddChartPoints(FmChart, listData);
                        }
                        else if (countIndex > 0)
                        {
                            long point;
                            lock (sampleLock)
                                point = sampleArray[drawPointIndex];
                            AddChartPoint(FmChart, point);
                            drawPointIndex += isDecimated ? 10 : 1;
                        }
                    }
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }

            timerDrawChart.Start();
        }

        private void RefreshStatistics()
        {
            try
            {
                if (FmChart.InvokeRequired)
                    FmChart.Invoke(new Action(() => { UpdateStatistics(); }));
                else
                    UpdateStatistics();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Uses clones of the header, record and settings so one pass sees a consistent set while
        /// the read timer swaps in new objects. A null field stays null.
        /// </summary>
        private void UpdateStatistics()
        {
            try
            {
                var cloneInfo = (SaveHeader)deviceHeader?.Clone();
                var cloneData = (PackedRecord)currentRecord?.Clone();
                var cloneSettings = (FlowSettings)flowSettings?.Clone();
                var pointCount = new List<long>();
                // Statistics cover only points inside the visible X range, clipped to the number
                // of points in the series.
                var start = Convert.ToInt32(FmChart.ChartAreas[KeyLookup.Get(310)].AxisX.Minimum);
                var end = Convert.ToInt32(FmChart.ChartAreas[KeyLookup.Get(310)].AxisX.Maximum);
                for (var i = start; i < Math.Min(end, FmChart.Series[KeyLookup.Get(310)].Points.Count); i++)
                    pointCount.Add((long)FmChart.Series[KeyLookup.Get(310)].Points[i].YValues[0]);

                if (cloneData != null && cloneData.GetValue() == PackedRecord.OverRange)
                {
                    ThreadSafeControls.SetControlText(textBoxValue, KeyLookup.Get(322));
                    ThreadSafeControls.SetControlText(labelStatusText, statusText + KeyLookup.Get(342));
                    ThreadSafeControls.SetControlText(textBoxAverage, KeyLookup.Get(322));
                    ThreadSafeControls.SetControlText(textBoxMin, KeyLookup.Get(322));
                    ThreadSafeControls.SetControlText(textBoxMax, KeyLookup.Get(322));
                    ThreadSafeControls.SetControlText(textBoxStdDev, KeyLookup.Get(322));
                }
                else if (pointCount.Count > 0)
                {
                    // Chart points are raw fixed-point integers. With 3 digits, 12345 becomes
                    // 12.345. The results are shown with two more digits than the value.
                    var pointData = Array.ConvertAll(pointCount.ToArray(), point => Convert.ToDouble(point) /
                        Math.Pow(10, PackedRecord.SizeTable[PackedRecord.GetLabelIndex(cloneInfo)][digitsIndex]));

                    ThreadSafeControls.SetControlText(textBoxValue, FormatValueWithUnit(pointCount.Last(), unitIndex, digitsIndex));
                    ThreadSafeControls.SetControlText(labelStatusText, statusText + KeyLookup.Get(342));
                    ThreadSafeControls.SetControlText(textBoxAverage, FormatNumber(pointData.Average(),
                        PackedRecord.SizeTable[PackedRecord.GetLabelIndex(cloneInfo)][digitsIndex] + 2));
                    ThreadSafeControls.SetControlText(textBoxMin, FormatNumber(MathNet.Numerics.Statistics.Statistics.Minimum(pointData),
                        PackedRecord.SizeTable[PackedRecord.GetLabelIndex(cloneInfo)][digitsIndex] + 2));
                    ThreadSafeControls.SetControlText(textBoxMax, FormatNumber(MathNet.Numerics.Statistics.Statistics.Maximum(pointData),
                        PackedRecord.SizeTable[PackedRecord.GetLabelIndex(cloneInfo)][digitsIndex] + 2));
                    ThreadSafeControls.SetControlText(textBoxStdDev, FormatNumber(MathNet.Numerics.Statistics.Statistics.StandardDeviation(pointData),
                        PackedRecord.SizeTable[PackedRecord.GetLabelIndex(cloneInfo)][digitsIndex] + 2));
                }

                // A flow rate is shown only for a ModeNone, KindZero header with loaded
                // coefficients and a sequence of two or three. Otherwise the placeholder text is
                // shown.
                bool isFlowMode = cloneInfo != null && cloneInfo.GetMode() == SaveHeader.ModeNone &&
                                  cloneInfo.GetKind() == SaveHeader.KindZero && cloneData != null && cloneSettings != null &&
                                  (cloneData.GetSequence() == PackedRecord.SequenceTwo || cloneData.GetSequence() == PackedRecord.SequenceThree);

                if (!isFlowMode)
                {
                    ThreadSafeControls.SetControlText(textBoxFlowRate, KeyLookup.Get(322));
                    ThreadSafeControls.SetControlText(labelRateUnit, KeyLookup.Get(368));
                }
                else if (!checkBoxHoldRate.Checked && !rateResetPending)
                {
                    // The clock starts on the first computation after a reset, not when the reset
                    // is requested.
                    if (DateTime.MinValue.Equals(rateStartTime))
                        rateStartTime = DateTime.Now;

                    //Compute
                    int exponent = cloneData.GetSequence() == PackedRecord.SequenceTwo ? 7 : 8;
                    var doubleFlux = (double)cloneData.GetAccumulation() * cloneSettings.GetCoefficient() / cloneData.GetRate() * Math.Pow(10, -exponent);

                    doubleFlux = radioPerHour.Checked ? doubleFlux : doubleFlux / 3600;

                    // The value is scaled up by 1000 at most twice while it is below 1, and
                    // rankIndex picks the matching unit name: 0.1 becomes 100 at rank 1, 0.00005
                    // becomes 50 at rank 2, and 0 stays 0 at rank 2.
                    int rankIndex = 0;
                    for (var i = 0; i < 2; i++)
                    {
                        if (Math.Abs(doubleFlux) < 1)
                        {
                            doubleFlux *= 1000;
                            rankIndex++;
                        }
                    }

                    var valueString = FormatNumber(doubleFlux, 8);

                    ThreadSafeControls.SetControlText(textBoxFlowRate, valueString);
                    ThreadSafeControls.SetControlText(labelRateUnit, radioPerHour.Checked ? PackedRecord.HourUnitNames[rankIndex] : PackedRecord.SecondUnitNames[rankIndex]);
                    ThreadSafeControls.SetControlText(labelRateTime, DateTime.MinValue.Equals(rateStartTime)
                        ? KeyLookup.Get(348)
                        : FormatElapsedTime(rateStartTime));
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        private string FormatNumber(double value, int digits)
        {
            return value.ToString(KeyLookup.Get(378) + KeyLookup.Get(24).PadLeft(digits, '0')
                                  + KeyLookup.Get(388) + KeyLookup.Get(24).PadLeft(digits, '0'));
        }

        private string FormatValueWithUnit(long value, int unit, int digits)
        {
            return ThreadSafeControls.FormatFixedPoint(value, PackedRecord.SizeTable[PackedRecord.GetLabelIndex(deviceHeader)][digits]) +
                   PackedRecord.ResolveUnit(deviceHeader, unitIndex, deviceCode, configUnit);
        }

        /// <summary>
        /// The token wraps at 2^32: front 0xFFFFFFF0 and token 0x10 give 0x20, which is 32 samples.
        /// </summary>
        private ulong GetCircleDistance(ulong token)
        {
            if (token >= sampleGroupFront)
                return token - sampleGroupFront;
            return 0x100000000UL - sampleGroupFront + token;
        }

        private void InitSettings()
        {
            this.Text = SoftInfo.softtitle + KeyLookup.Get(402) + SoftInfo.vername + KeyLookup.Get(428) + cardVersion;
            comboBoxBaud.Items.AddRange(DeviceSettings.ParameterNames);
            comboBoxParity.Items.AddRange(DeviceSettings.StatusNames);
            comboBoxBaud.SelectedItem = DeviceSettings.Baud.ToString();
            comboBoxParity.SelectedIndex = DeviceSettings.Parity;
            textBoxAddr.Text = DeviceSettings.Addr.ToString();
            labelRecordTime.Text = KeyLookup.Get(348);
            checkBoxAutoScale.Checked = true;

            formSingle = new FormSingle();
        }

        private void InitPorts()
        {
            comboBoxPort.Items.Clear();
            string[] ports = ModbusSerialService.GetAvailablePorts();
            if (ports == null || ports.Length == 0)
                comboBoxPort.Items.Add(KeyLookup.Get(440));
            else
                comboBoxPort.Items.AddRange(ports);
            comboBoxPort.SelectedItem = DeviceSettings.Port;
            // Falls back to the first entry when the saved port is missing.
            if (comboBoxPort.SelectedIndex == -1)
                comboBoxPort.SelectedIndex = 0;
        }

        private void SetDrawChart()
        {
            FmChart.Annotations.Clear();
            FmChart.Titles.Clear();
            FmChart.Legends.Clear();
            FmChart.Series.Clear();

            FmChart.Series.Add(KeyLookup.Get(310));
            //set point
            FmChart.Series[KeyLookup.Get(310)].ChartType = SeriesChartType.Line;
            FmChart.Series[KeyLookup.Get(310)].MarkerStyle = MarkerStyle.None;
            FmChart.Series[KeyLookup.Get(310)].BorderWidth = 1;

            FmChart.ChartAreas.Clear();
            FmChart.ChartAreas.Add(KeyLookup.Get(310));

            //set axis X
            FmChart.ChartAreas[KeyLookup.Get(310)].AxisX.LabelAutoFitStyle = LabelAutoFitStyles.DecreaseFont;
            FmChart.ChartAreas[KeyLookup.Get(310)].AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            FmChart.ChartAreas[KeyLookup.Get(310)].AxisX.MajorGrid.LineColor = Color.DarkGray;
            FmChart.ChartAreas[KeyLookup.Get(310)].AxisX.IsLabelAutoFit = true;

            //set axis Y
            FmChart.ChartAreas[KeyLookup.Get(310)].AxisY.LabelAutoFitStyle = LabelAutoFitStyles.DecreaseFont;
            FmChart.ChartAreas[KeyLookup.Get(310)].AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dash;
            FmChart.ChartAreas[KeyLookup.Get(310)].AxisY.MajorGrid.LineColor = Color.DarkGray;
            FmChart.ChartAreas[KeyLookup.Get(310)].AxisY.IsLabelAutoFit = true;

            //axis X init
            axisXBase = 0;
            axisXStep = 10000;
            SetChartAxisX(FmChart, axisXStep, (axisXBase + axisXStep * 10) / 10);
            UpdateAxisXLabels();

            //axis Y init
            axisYBase = 0;
            axisYStep = 2000000;
            // The visible range is ±4 steps around the base: −8,000,000 to 8,000,000.
            SetChartAxisY(FmChart, axisYBase - axisYStep * 4, axisYBase + axisYStep * 4);
            UpdateAxisYLabels();
        }

        public void AddChartPoint(Chart chart, long point)
        {
            try
            {
                if (chart.InvokeRequired)
                {
                    chart.Invoke(new Action<long>(y =>
                    {
                        chart.Series[KeyLookup.Get(310)].Points.AddY(y);
                        // Trims the series to one full X window of 10 steps. A 1000 ms step at 100
                        // samples per second, not decimated, keeps fewer than 1000 points.
                        while (chart.Series[KeyLookup.Get(310)].Points.Count >= TimeToPointIndex(axisXStep * 10))
                            chart.Series[KeyLookup.Get(310)].Points.RemoveAt(0);
                    }), point);
                }
                else
                {
                    chart.Series[KeyLookup.Get(310)].Points.AddY(point);
                    while (chart.Series[KeyLookup.Get(310)].Points.Count >= TimeToPointIndex(axisXStep * 10))
                        chart.Series[KeyLookup.Get(310)].Points.RemoveAt(0);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        public void AddChartPoints(Chart chart, List<long> points)
        {
            try
            {
                if (chart.InvokeRequired)
                {
                    chart.Invoke(new Action<List<long>>(y =>
                    {
                        foreach (var x in y)
                            chart.Series[KeyLookup.Get(310)].Points.AddY(x);
                        while (chart.Series[KeyLookup.Get(310)].Points.Count >= TimeToPointIndex(axisXStep * 10))
                            chart.Series[KeyLookup.Get(310)].Points.RemoveAt(0);
                    }), points);
                }
                else
                {
                    foreach (var x in points)
                        chart.Series[KeyLookup.Get(310)].Points.AddY(x);
                    while (chart.Series[KeyLookup.Get(310)].Points.Count >= TimeToPointIndex(axisXStep * 10))
                        chart.Series[KeyLookup.Get(310)].Points.RemoveAt(0);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        public static int GetChartPointCount(Chart chart)
        {
            var value = 0;
            try
            {
                if (chart.InvokeRequired)
                    chart.Invoke(new Action(() => { value = chart.Series[KeyLookup.Get(310)].Points.Count; }));
                else
                    value = chart.Series[KeyLookup.Get(310)].Points.Count;
            }
            catch (Exception)
            {
            }

            return value;
        }

        public void ClearChartPoint(Chart chart)
        {
            try
            {
                if (chart.InvokeRequired)
                    chart.Invoke(new Action(() =>
                    {
                        chart.Series[KeyLookup.Get(310)].Points.Clear();
                    }));
                else
                    chart.Series[KeyLookup.Get(310)].Points.Clear();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        public void SetChartAxisY(Chart chart, long min, long max)
        {
            try
            {
                if (chart.InvokeRequired)
                    chart.Invoke(new Action<long, long>((a, b) =>
                    {
                        chart.ChartAreas[KeyLookup.Get(310)].AxisY.Minimum = a;
                        chart.ChartAreas[KeyLookup.Get(310)].AxisY.Maximum = b;
                        // Eight intervals span the ±4 steps around the base.
                        chart.ChartAreas[KeyLookup.Get(310)].AxisY.Interval = (b - a) / 8d;
                        chart.ChartAreas[KeyLookup.Get(310)].AxisY.LabelStyle.Format = KeyLookup.Get(452);
                    }), min, max);
                else
                {
                    chart.ChartAreas[KeyLookup.Get(310)].AxisY.Minimum = min;
                    chart.ChartAreas[KeyLookup.Get(310)].AxisY.Maximum = max;
                    chart.ChartAreas[KeyLookup.Get(310)].AxisY.Interval = (max - min) / 8d;
                    chart.ChartAreas[KeyLookup.Get(310)].AxisY.LabelStyle.Format = KeyLookup.Get(452);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        public void SetChartAxisX(Chart chart, long min, long max)
        {
            try
            {
                if (chart.InvokeRequired)
                    chart.Invoke(new Action<long, long>((a, b) =>
                    {
                        // While live, changing the range clears the drawn points. While paused,
                        // the stored points stay for browsing.
                        if (!isPaused)
                            ClearChartPoint(chart);
                        chart.ChartAreas[KeyLookup.Get(310)].AxisX.Minimum = a;
                        chart.ChartAreas[KeyLookup.Get(310)].AxisX.Maximum = b;
                        chart.ChartAreas[KeyLookup.Get(310)].AxisX.Interval = (b - a) / 10d;
                        chart.ChartAreas[KeyLookup.Get(310)].AxisX.LabelStyle.Format = KeyLookup.Get(452);
                    }), min, max);
                else
                {
                    if (!isPaused)
                        ClearChartPoint(chart);
                    chart.ChartAreas[KeyLookup.Get(310)].AxisX.Minimum = min;
                    chart.ChartAreas[KeyLookup.Get(310)].AxisX.Maximum = max;
                    chart.ChartAreas[KeyLookup.Get(310)].AxisX.Interval = (max - min) / 10d;
                    chart.ChartAreas[KeyLookup.Get(310)].AxisX.LabelStyle.Format = KeyLookup.Get(452);
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        public void SetChartAxisXLabel(Chart chart, CustomLabel label)
        {
            try
            {
                if (chart.InvokeRequired)
                    chart.Invoke(new Action<CustomLabel>(a =>
                    {
                        chart.ChartAreas[KeyLookup.Get(310)].AxisX.CustomLabels.Add(a);
                    }), label);
                else
                    chart.ChartAreas[KeyLookup.Get(310)].AxisX.CustomLabels.Add(label);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        public void ClearChartAxisXLabel(Chart chart)
        {
            try
            {
                if (chart.InvokeRequired)
                    chart.Invoke(new Action(() => { chart.ChartAreas[KeyLookup.Get(310)].AxisX.CustomLabels.Clear(); }));
                else
                    chart.ChartAreas[KeyLookup.Get(310)].AxisX.CustomLabels.Clear();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        public void SetChartAxisYLabel(Chart chart, CustomLabel label)
        {
            try
            {
                if (chart.InvokeRequired)
                    chart.Invoke(new Action<CustomLabel>(a =>
                    {
                        chart.ChartAreas[KeyLookup.Get(310)].AxisY.CustomLabels.Add(a);
                    }), label);
                else
                    chart.ChartAreas[KeyLookup.Get(310)].AxisY.CustomLabels.Add(label);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        public void ClearChartAxisYLabel(Chart chart)
        {
            try
            {
                if (chart.InvokeRequired)
                    chart.Invoke(new Action(() => { chart.ChartAreas[KeyLookup.Get(310)].AxisY.CustomLabels.Clear(); }));
                else
                    chart.ChartAreas[KeyLookup.Get(310)].AxisY.CustomLabels.Clear();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        private void ButtonYZoomIn_Click(object sender, EventArgs e)
        {
            try
            {
                checkBoxAutoScale.Checked = false;
                // The step moves down a 1-2-5 ladder: 5–9→2, 2–4→1, and 1→5 one decade lower, so
                // 2000000 gives 1000000 and then 500000. A step of 1 stays 1.
                int valueLength = Math.Abs(axisYStep).ToString().Length - 1;
                int whole = (int)(axisYStep / Math.Pow(10, valueLength));
                long addValue = whole >= 5 ? 2 : whole >= 2 ? 1 : whole >= 1 ? 5 : 1;

                if (addValue != 5 || valueLength >= 1)
                {
                    if (addValue == 5)
                        valueLength--;

                    addValue *= (long)Math.Pow(10, valueLength);
                    axisYStep = addValue;
                }

                SetChartAxisY(FmChart, axisYBase - axisYStep * 4, axisYBase + axisYStep * 4);
                UpdateAxisYLabels();
            }
            catch
            {
            }
        }

        private void ButtonYZoomOut_Click(object sender, EventArgs e)
        {
            try
            {
                checkBoxAutoScale.Checked = false;
                int valueLength = Math.Abs(axisYStep).ToString().Length - 1;
                int whole = (int)(axisYStep / Math.Pow(10, valueLength));
                // The step moves up a 1-2-5 ladder: 1→2, 2–4→5, and 5–9→10, so 2000000 gives
                // 5000000.
                long addValue = whole >= 5 ? 10 : whole >= 2 ? 5 : whole >= 1 ? 2 : 1;
                addValue *= (long)Math.Pow(10, valueLength);
                axisYStep = addValue;

                SetChartAxisY(FmChart, axisYBase - axisYStep * 4, axisYBase + axisYStep * 4);
                UpdateAxisYLabels();
            }
            catch
            {
            }
        }

        private void ButtonYDown_Click(object sender, EventArgs e)
        {
            checkBoxAutoScale.Checked = false;
            axisYBase -= axisYStep;
            SetChartAxisY(FmChart, axisYBase - axisYStep * 4, axisYBase + axisYStep * 4);
            UpdateAxisYLabels();
        }

        private void ButtonYUp_Click(object sender, EventArgs e)
        {
            checkBoxAutoScale.Checked = false;
            axisYBase += axisYStep;
            SetChartAxisY(FmChart, axisYBase - axisYStep * 4, axisYBase + axisYStep * 4);
            UpdateAxisYLabels();
        }

        private void ButtonXZoomIn_Click(object sender, EventArgs e)
        {
            int valueLength = Math.Abs(axisXStep).ToString().Length - 1;
            int numberOfDigits = (int)(axisXStep / Math.Pow(10, valueLength));
            // Steps follow 1-2-4 in milliseconds: a leading 4–9 becomes 2, 2–3 becomes 1, and 1
            // becomes 4 one decade down. Steps below 100 ms no longer zoom, so 100 goes to 40 and
            // stops there.
            long addValue = numberOfDigits >= 4 ? 2 : numberOfDigits >= 2 ? 1 : numberOfDigits >= 1 ? 4 : 1;

            if (addValue != 4 && valueLength >= 3 || valueLength >= 2)
            {
                if (addValue == 4)
                    valueLength--;

                addValue *= (long)Math.Pow(10, valueLength);
                axisXStep = addValue;

                UpdateDecimation();
                SetChartAxisX(FmChart, TimeToPointIndex(axisXBase), TimeToPointIndex(axisXBase + axisXStep * 10));
                UpdateAxisXLabels();
                RefreshStatistics();
            }
        }

        private void ButtonXZoomOut_Click(object sender, EventArgs e)
        {
            int valueLength = Math.Abs(axisXStep).ToString().Length - 1;
            int numberOfDigits = (int)(axisXStep / Math.Pow(10, valueLength));
            // Steps follow 1→2, 2–3→4, 4–9→10. The full 10-step window is capped at 1,800,000,000
            // ms, which is 500 hours.
            long addValue = numberOfDigits >= 4 ? 10 : numberOfDigits >= 2 ? 4 : numberOfDigits >= 1 ? 2 : 1;
            addValue *= (long)Math.Pow(10, valueLength);
            if (addValue * 10 <= 1800000000L)
            {
                axisXStep = addValue;
                UpdateDecimation();
                SetChartAxisX(FmChart, TimeToPointIndex(axisXBase), TimeToPointIndex(axisXBase + axisXStep * 10));
                UpdateAxisXLabels();
                RefreshStatistics();
            }
        }

        private void UpdateDecimation()
        {
            // Decimate when one X step holds more than 40 samples. A 1000 ms step at 50 samples
            // per second gives 50, so it decimates. This uses integer math.
            isDecimated = axisXStep * sampleRate / 1000 > 40;
        }

        private void CheckBoxPause_CheckedChanged(object sender, EventArgs e)
        {
            isPaused = checkBoxPause.Checked;
            // Decimation is worked out again on resume because StopRecording forces it off.
            if (!isPaused)
                UpdateDecimation();
        }

        private void ButtonXForward_Click(object sender, EventArgs e)
        {
            // Scrolling pauses live updates so the live draw does not clear the browsed range.
            if (!isPaused)
                checkBoxPause.Checked = true;
            axisXBase += axisXStep;
            SetChartAxisX(FmChart, TimeToPointIndex(axisXBase), TimeToPointIndex(axisXBase + axisXStep * 10));
            UpdateAxisXLabels();
            RefreshStatistics();
        }

        private void ButtonXBack_Click(object sender, EventArgs e)
        {
            if (!isPaused)
                checkBoxPause.Checked = true;
            axisXBase -= axisXStep;
            SetChartAxisX(FmChart, TimeToPointIndex(axisXBase), TimeToPointIndex(axisXBase + axisXStep * 10));
            UpdateAxisXLabels();
            RefreshStatistics();
        }

        private void ButtonConnect_Click(object sender, EventArgs e)
        {
            if (ModbusSerialService.IsPortOpen())
            {
                ThreadSafeControls.SetForeColor(labelConnectionStatus, Color.Gray);
                ModbusSerialService.ClosePort();
                buttonConnect.Text = KeyLookup.Get(458);
                LogEvent(KeyLookup.Get(466));
                return;
            }

            BaseSetting();
            if (ModbusSerialService.OpenPort())
            {
                buttonConnect.Text = KeyLookup.Get(480);
                LogEvent(KeyLookup.Get(488));
            }
            else
            {
                ThreadSafeControls.SetForeColor(labelConnectionStatus, Color.Gray);
                LogEvent(KeyLookup.Get(502));
                buttonConnect.Text = KeyLookup.Get(458);
            }

            // Connecting and disconnecting both throw away buffered samples.
            lock (sampleLock)
                sampleArray.Clear();
            sampleGroupFront = 0;
            drawPointIndex = 0;
        }

        private void BaseSetting()
        {
            DeviceSettings.Port = comboBoxPort.SelectedItem.ToString();
            DeviceSettings.Baud = Convert.ToInt32(comboBoxBaud.SelectedItem);
            DeviceSettings.Parity = comboBoxParity.SelectedIndex;
            try
            {
                // Text that is not a byte value falls back to address 1.
                DeviceSettings.Addr = Convert.ToByte(textBoxAddr.Text);
            }
            catch
            {
                DeviceSettings.Addr = 1;
                textBoxAddr.Text = KeyLookup.Get(518);
            }
        }

        /// <summary>
        /// Records the time of the message for the auto-clear in TimerBase_Elapsed and colours the
        /// text by keyword.
        /// </summary>
        private void LogEvent(string log)
        {
            ThreadSafeControls.SetControlText(labelTipsLog, log);
            lastLogTick = Environment.TickCount;

            //colorCheck
            if (log.Contains(KeyLookup.Get(524)) || log.Contains(KeyLookup.Get(532)) || log.Contains(KeyLookup.Get(540)))
                ThreadSafeControls.SetForeColor(labelTipsLog, Color.Green);
            else if (log.Contains(KeyLookup.Get(546)) || log.Contains(KeyLookup.Get(554)) ||
                     log.Contains(KeyLookup.Get(562)) || log.Contains(KeyLookup.Get(570)) || log.Contains(KeyLookup.Get(576)))
                ThreadSafeControls.SetForeColor(labelTipsLog, Color.Red);
            else
                ThreadSafeControls.SetForeColor(labelTipsLog, Color.Blue);
        }

        private void ButtonRecord_Click(object sender, EventArgs e)
        {
            if (isRecording)
            {
                StopRecording();
                return;
            }

            if (ModbusSerialService.IsPortOpen())
            {
                checkBoxPause.Checked = false;
                FormSample formSample = new FormSample();

                if (formSample.ShowDialog() == DialogResult.OK)
                {
                    SaveFileDialog saveFile = new SaveFileDialog();
                    saveFile.DefaultExt = KeyLookup.Get(584);
                    saveFile.AddExtension = true;
                    saveFile.FileName = KeyLookup.Get(596) + DateTime.Now.ToString(KeyLookup.Get(612));
                    if (saveFile.ShowDialog() == DialogResult.OK)
                    {
                        ThreadSafeControls.SetControlText(buttonRecord, KeyLookup.Get(644));
                        // Duration in seconds: 1 h 2 m 3 s gives 3723.
                        int sampleSecond = DeviceSettings.SampleHour * 60 * 60 + DeviceSettings.SampleMinute * 60 +
                                           DeviceSettings.SampleSecond;
                        recordFilePath = saveFile.FileName;

                        recorder = new StatLogger();
                        recorder.SetFilePath(recordFilePath);
                        recorder.SetOrigin(originValue);
                        recorder.SetDigits(digitsIndex);
                        recorder.SetRate(sampleRate);
                        recorder.Unit = unitIndex;
                        recorder.SetReportTime(recorder.GetStartTime().AddSeconds(sampleSecond));
                        recorder.SetThrottleEnabled(DeviceSettings.SampleSpan);
                        recorder.SetThrottleLimit(DeviceSettings.SampleSpanSecond);
                        recorder.SetCustomEncoding(DeviceSettings.IsGbk);
                        recorder.Open(deviceHeader, deviceCode, configUnit);

                        // The buffer and chart restart with the file so that both begin at the
                        // same sample.
                        labelRecordTime.Text = KeyLookup.Get(348);
                        ClearChartPoint(FmChart);
                        lock (sampleLock)
                            sampleArray.Clear();
                        sampleGroupFront = 0;
                        drawPointIndex = 0;
                        checkBoxPause.Checked = false;
                        isRecording = true;
                        ResetAxisX();
                    }
                }
            }
        }

        private void StopRecording()
        {
            // Pausing first stops the read timer from feeding the recorder while the summary is
            // written. This may run on a timer thread, so controls are reached through
            // ThreadSafeControls.
            ThreadSafeControls.SetChecked(checkBoxPause, true);
            recorder.WriteSummary();
            isRecording = false;
            isDecimated = false;
            ThreadSafeControls.ShowMessage(this, KeyLookup.Get(656));
            ThreadSafeControls.SetControlText(buttonRecord, KeyLookup.Get(668));
        }

        private void FmChart_Customize(object sender, EventArgs e)
        {
        }

        private void ButtonAutoScale_Click(object sender, EventArgs e)
        {
            AutoScaleAxisY();
        }

        /// <summary>
        /// The step is chosen so that max−min fills 75% of the 8 visible intervals, rounded up to
        /// 1, 2, 5 or 10 times a power of ten. With max 1000 and min 0, 1000/0.75/8 = 166 becomes
        /// 200. The base ends on that grid just below the midpoint and snaps to 0 when it lies
        /// within one current step of zero.
        /// </summary>
        private void AutoScaleAxisY()
        {
            try
            {
                if (FmChart.Series[KeyLookup.Get(310)].Points.Count > 0)
                {
                    long max = Convert.ToInt64(FmChart.Series[KeyLookup.Get(310)].Points.FindMaxByValue().YValues[0]);
                    long min = Convert.ToInt64(FmChart.Series[KeyLookup.Get(310)].Points.FindMinByValue().YValues[0]);
                    long len = Convert.ToInt64((max - min) / 0.75 / 8);
                    var valueLength = Math.Abs(len).ToString().Length - 1;
                    var whole = (int)(len / Math.Pow(10, valueLength));
                    len = whole >= 5 ? 10 : whole >= 2 ? 5 : whole >= 1 ? 2 : 1;
                    len *= (long)Math.Pow(10, valueLength);
                    long baseNumber = Convert.ToInt64((max + min) / 2);
                    bool negative = baseNumber < 0;
                    valueLength = Math.Abs(baseNumber).ToString().Length - 1;
                    whole = (int)(Math.Abs(baseNumber) / Math.Pow(10, valueLength));
                    baseNumber = whole >= 5 ? 10 : whole >= 2 ? 5 : whole >= 1 ? 2 : 1;
                    baseNumber *= (long)Math.Pow(10, valueLength);
                    baseNumber = negative ? -baseNumber : baseNumber;
                    while (baseNumber <= (max + min) / 2)
                        baseNumber += len;
                    while (baseNumber >= (max + min) / 2)
                        baseNumber -= len;
                    if (baseNumber + axisYStep >= 0 && baseNumber - axisYStep <= 0)
                        baseNumber = 0;
                    // The axis moves only when data comes within 3 steps of the base, leaving one
                    // step of margin inside the ±4 window, or when the zero snap applies.
                    if (max >= axisYBase + 3 * axisYStep ||
                        min <= axisYBase - axisYStep * 3
                        || (baseNumber == 0 && axisYBase != 0))
                    {
                        axisYBase = baseNumber;
                        axisYStep = len;
                    }

                    // The step alone changes once it differs from the ideal by a factor of 1.5 or
                    // more, which keeps the axis from flickering between close values.
                    if (len >= axisYStep * 1.5 || len <= axisYStep / 1.5)
                        axisYStep = len;
                    SetChartAxisY(FmChart, axisYBase - axisYStep * 4, axisYBase + axisYStep * 4);
                    UpdateAxisYLabels();
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        private void ResetAxisX()
        {
            //init axis X
            axisXBase = 0;
            axisXStep = 1000;
            UpdateDecimation();
            SetChartAxisX(FmChart, TimeToPointIndex(axisXBase), TimeToPointIndex(axisXBase + axisXStep * 10));
            UpdateAxisXLabels();
        }

        private void UpdateAxisXLabels()
        {
            ClearChartAxisXLabel(FmChart);
            for (int i = 0; i <= 11; i++)
            {
                var label = new CustomLabel();
                long factor = axisXBase + axisXStep * i;

                // A step of at least 36,000,000 ms is labelled in hours, at least 600,000 ms in
                // minutes, and at least 1000 ms in seconds; smaller steps are labelled in
                // milliseconds.
                label.Text = Math.Abs(axisXStep) >= 36000000
                    ? (factor / 60 / 60 / 1000).ToString() + KeyLookup.Get(700)
                    : Math.Abs(axisXStep) >= 600000
                        ? (factor / 60 / 1000).ToString() + KeyLookup.Get(694)
                        : Math.Abs(axisXStep) >= 1000
                            ? (factor / 1000).ToString() + KeyLookup.Get(688)
                            : factor.ToString() + KeyLookup.Get(680);

                label.FromPosition = TimeToPointIndex(factor) - axisXStep / 10d;
                label.ToPosition = TimeToPointIndex(factor) + axisXStep / 10d;
                SetChartAxisXLabel(FmChart, label);
            }
        }

        private void UpdateAxisYLabels()
        {
            // Rebuilding only on a change avoids clearing and re-adding labels on every auto-scale
            // tick.
            if (cachedAxisYBase != axisYBase || cachedAxisYStep != axisYStep)
            {
                ClearChartAxisYLabel(FmChart);
                for (int i = 0; i <= 9; i++)
                {
                    var label = new CustomLabel();
                    // Ten labels run from base−5 steps to base+4 steps, each spanning half a step
                    // on either side of its value.
                    long factor = axisYBase - axisYStep * 5 + axisYStep * i;
                    label.Text = FormatValueWithUnit(factor, unitIndex, digitsIndex);
                    label.FromPosition = factor - axisYStep / 2d;
                    label.ToPosition = factor + axisYStep / 2d;
                    SetChartAxisYLabel(FmChart, label);
                }

                cachedAxisYBase = axisYBase;
                cachedAxisYStep = axisYStep;
            }
        }

        private void CheckBoxAutoScale_CheckedChanged(object sender, EventArgs e)
        {
            autoScaleEnabled = checkBoxAutoScale.Checked;
        }

        /// <summary>
        /// Converts milliseconds to a chart point index. 2000 ms at 50 samples per second,
        /// decimated, gives 2000×50/1000/10 = 10. With no known rate it returns 0.
        /// </summary>
        private long TimeToPointIndex(long milliseconds)
        {
            if (sampleRate > 0)
                return milliseconds * sampleRate / 1000 / (isDecimated ? 10 : 1);
            return 0;
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
        }

        private void ButtonClearChart_Click(object sender, EventArgs e)
        {
            ClearChartPoint(FmChart);
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Makes every timer handler return without restarting itself.
            isClosing = true;
            System.Threading.Thread.Sleep(20);
            if (isRecording)
                StopRecording();
        }

        private void ButtonResetAxisX_Click(object sender, EventArgs e)
        {
            ResetAxisX();
        }

        private void ComboBoxChartType_SelectedIndexChanged(object sender, EventArgs e)
        {
            FmChart.Series[KeyLookup.Get(310)].ChartType = comboBoxChartType.SelectedIndex == 1 ? SeriesChartType.Spline : SeriesChartType.Line;
        }

        private void CheckBoxMarker_CheckedChanged(object sender, EventArgs e)
        {
            FmChart.Series[KeyLookup.Get(310)].MarkerStyle = checkBoxMarker.Checked ? MarkerStyle.Star4 : MarkerStyle.None;
        }

        private void ButtonRegister_Click(object sender, EventArgs e)
        {
            if (ModbusSerialService.IsPortOpen())
            {
                // Runs on a worker thread because the Modbus calls block.
                new System.Threading.Thread(UploadRegistration).Start();
                return;
            }

            MessageBox.Show(KeyLookup.Get(706));
        }

        private void UploadRegistration()
        {
            // Live reads are paused so this thread has the bus to itself. The previous state is
            // restored even after a failure, since the catch does not rethrow.
            bool wasPaused = isPaused;
            isPaused = true;
            try
            {
                // Gives a read tick that passed its isPaused check before the flag was set time to
                // finish.
                System.Threading.Thread.Sleep(100);
                ushort[] words = ModbusSerialService.GetModbusMaster().ReadHoldingRegisters(1, 8256, 12);
                if (words != null)
                {
                    // Values are read high word first. The date is an 8-digit part and a 6-digit
                    // part, each zero-padded, and ParseExact throws on anything else, which leads
                    // to the failure message.
                    registrationSerial = (long)words[0] << 48 | (long)words[1] << 32 | (long)words[2] << 16 | words[3];
                    registrationCodeA = words[4] << 16 | words[5];
                    registrationCodeB = words[6] << 16 | words[7];
                    registrationDate = DateTime.ParseExact(
                            ((words[8] << 16) + words[9]).ToString().PadLeft(8, '0') + ((words[10] << 16) + words[11]).ToString().PadLeft(6, '0'),
                            KeyLookup.Get(612), CultureInfo.InvariantCulture)
                        .ToString(KeyLookup.Get(722));

                    string installationId = ThreadSafeControls.GetInstallationId();
                    JObject request = new JObject();
                    request.Add(KeyLookup.Get(764), installationId);
                    JObject device = new JObject();
                    device.Add(KeyLookup.Get(776), registrationSerial);
                    device.Add(KeyLookup.Get(786), registrationCodeA);
                    device.Add(KeyLookup.Get(802), registrationCodeB);
                    device.Add(KeyLookup.Get(812), registrationDate);
                    request.Add(KeyLookup.Get(830), device);
                    int checksum = Base64Codec.ComputeChecksum(installationId) + Base64Codec.ComputeChecksum(device);
                    request.Add(KeyLookup.Get(842), checksum);
                    // The result comes back through OnSuccess, OnFailed or OnError.
                    new PayloadUploader(GetUploadBaseUrl() + KeyLookup.Get(852), request, this).Post();
                }
            }
            catch
            {
                ThreadSafeControls.ShowMessage(this, KeyLookup.Get(884));
            }

            isPaused = wasPaused;
        }

        private string GetUploadBaseUrl()
        {
            return uploadBaseUrl;
        }

        private void ButtonUpdate_Click(object sender, EventArgs e)
        {
            CheckUpdate(true);
        }

        /// <summary>
        /// The updater runs only when the host answers a ping. Only a manual check reports that it
        /// is unreachable.
        /// </summary>
        private void CheckUpdate(bool manual)
        {
            if (IsServerReachable())
            {
                RunUpdater(manual);
                return;
            }

            if (manual)
                MessageBox.Show(KeyLookup.Get(900));
        }

        private bool IsServerReachable()
        {
            string host = Properties.Settings.Default.UpdateHost;
            Ping ping = new Ping();
            try
            {
                if (ping.Send(host).Status == IPStatus.Success)
                    return true;
            }
            catch
            {
            }
            finally
            {
                ping.Dispose();
            }

            return false;
        }

        private void RunUpdater(bool manual)
        {
            try
            {
                JObject info = new JObject();
                info.Add(KeyLookup.Get(764), ThreadSafeControls.GetInstallationId());
                info.Add(KeyLookup.Get(946), SoftInfo.softid);
                info.Add(KeyLookup.Get(962), SoftInfo.softname);
                info.Add(KeyLookup.Get(982), SoftInfo.processname);
                info.Add(KeyLookup.Get(1008), SoftInfo.vercode);
                info.Add(KeyLookup.Get(1026), SoftInfo.vername);
                info.Add(KeyLookup.Get(1044), SoftInfo.hardcode);
                info.Add(KeyLookup.Get(1064), SoftInfo.hardname);
                info.Add(KeyLookup.Get(1084), SoftInfo.modifyid);
                info.Add(KeyLookup.Get(1104), SoftInfo.modifynote);
                info.Add(KeyLookup.Get(1128), SoftInfo.softenv);
                info.Add(KeyLookup.Get(1146), manual);
                info.Add(KeyLookup.Get(1166), SoftInfo.GetClosePro());
                info.Add(KeyLookup.Get(1186), Application.ExecutablePath);
                // The updater gets the JSON as one URL-safe Base64 argument. This window hides and
                // blocks until the updater exits, and it is shown again even if starting it fails.
                Process updater = Process.Start(Application.StartupPath + KeyLookup.Get(1204),
                    UrlBase64Codec.EncodeUrlBase64(info.ToString(Newtonsoft.Json.Formatting.None)));
                if (updater != null)
                {
                    Hide();
                    updater.WaitForExit();
                }
            }
            catch
            {
            }

            Show();
        }

        /// <summary>
        /// Copies over the target and then deletes the source. On failure the source stays and the
        /// copy is tried again at the next start.
        /// </summary>
        private void ApplyPendingUpdate()
        {
            if (File.Exists(KeyLookup.Get(1238)))
            {
                try
                {
                    File.Copy(KeyLookup.Get(1238), KeyLookup.Get(1270), true);
                    File.Delete(KeyLookup.Get(1238));
                }
                catch
                {
                }
            }
        }

        public void OnSuccess(JObject data)
        {
            try
            {
                ThreadSafeControls.ShowMessage(this, KeyLookup.Get(1302) + registrationDate);
            }
            catch (Exception exception)
            {
                ThreadSafeControls.ShowMessage(this, KeyLookup.Get(1338));
                Console.WriteLine(exception.StackTrace);
            }
        }

        public void OnFailed(int code)
        {
            // Code 338 gets a dialog; other codes go to the log line.
            if (code == 338)
            {
                ThreadSafeControls.ShowMessage(this, KeyLookup.Get(1358));
                return;
            }

            LogEvent(GetErrorMessage(code));
        }

        public void OnError(string info)
        {
            LogEvent(info);
        }

        private void ButtonResetRate_Click(object sender, EventArgs e)
        {
            // The next read tick writes the reset to the device again, and the clock restarts at
            // the first computation after that.
            rateResetPending = true;
            rateStartTime = DateTime.MinValue;
            checkBoxHoldRate.Checked = false;
        }

        private void ButtonResetDevice_Click(object sender, EventArgs e)
        {
            if (ModbusSerialService.IsPortOpen())
            {
                new System.Threading.Thread(SendResetCommand).Start();
                return;
            }

            MessageBox.Show(KeyLookup.Get(706));
        }

        private void SendResetCommand()
        {
            bool wasPaused = isPaused;
            isPaused = true;
            try
            {
                System.Threading.Thread.Sleep(100);
                ModbusSerialService.GetModbusMaster().WriteMultipleRegisters(1, 4096, new ushort[] { 17736, 257, 65278, 0 });
            }
            catch
            {
                ThreadSafeControls.ShowMessage(this, KeyLookup.Get(1374));
            }

            isPaused = wasPaused;
        }

        private void ButtonSetDeviceCode_Click(object sender, EventArgs e)
        {
            if (ModbusSerialService.IsPortOpen())
            {
                FormInput formInput = new FormInput(KeyLookup.Get(216), KeyLookup.Get(1386), "");
                if (formInput.ShowDialog() == DialogResult.OK)
                {
                    string code = formInput.value;
                    // At most 3 encoded bytes, packed big-endian into two words with the fourth
                    // byte zero. Bytes 0x41 0x42 give 0x4142 and 0x0000.
                    byte[] codeBytes = System.Text.Encoding.GetEncoding(KeyLookup.Get(1428)).GetBytes(code);
                    byte[] buffer = new byte[3];
                    if (codeBytes.Length <= 3)
                    {
                        for (int i = 0; i < codeBytes.Length; i++)
                            buffer[i] = codeBytes[i];

                        ushort[] words = new ushort[2];
                        words[0] = (ushort)(buffer[0] << 8 | buffer[1]);
                        words[1] = (ushort)(buffer[2] << 8);
                        try
                        {
                            if (!ModbusSerialService.WriteHoldingRegisters(17, words))
                                throw new IOException();
                            // Dropping the header forces a re-read so the new code is shown.
                            deviceHeader = null;
                            MessageBox.Show(KeyLookup.Get(1438));
                        }
                        catch
                        {
                            MessageBox.Show(KeyLookup.Get(1460));
                        }
                    }
                    else
                    {
                        MessageBox.Show(KeyLookup.Get(1482));
                    }
                }
            }
            else
            {
                MessageBox.Show(KeyLookup.Get(706));
            }
        }

        /// <summary>
        /// Codes without a case show the prefix followed by the number.
        /// </summary>
        private string GetErrorMessage(int code)
        {
            string message = KeyLookup.Get(1500) + code.ToString();
            switch (code)
            {
                case 210:
                    message = KeyLookup.Get(1512);
                    break;
                case 211:
                    message = KeyLookup.Get(1526);
                    break;
                case 212:
                    message = KeyLookup.Get(1542);
                    break;
                case 213:
                    message = KeyLookup.Get(1558);
                    break;
                case 220:
                    message = KeyLookup.Get(1574);
                    break;
                case 221:
                    message = KeyLookup.Get(1590);
                    break;
                case 222:
                    message = KeyLookup.Get(1606);
                    break;
                case 310:
                    message = KeyLookup.Get(1622);
                    break;
                case 311:
                    message = KeyLookup.Get(1634);
                    break;
                case 312:
                    message = KeyLookup.Get(1652);
                    break;
                case 313:
                    message = KeyLookup.Get(1666);
                    break;
                case 314:
                    message = KeyLookup.Get(1688);
                    break;
                case 315:
                    message = KeyLookup.Get(1700);
                    break;
                case 316:
                    message = KeyLookup.Get(1716);
                    break;
                case 317:
                    message = KeyLookup.Get(1728);
                    break;
                case 318:
                    message = KeyLookup.Get(1742);
                    break;
                case 319:
                    message = KeyLookup.Get(1760);
                    break;
                case 320:
                    message = KeyLookup.Get(1774);
                    break;
                case 321:
                    message = KeyLookup.Get(1790);
                    break;
                case 322:
                    message = KeyLookup.Get(1804);
                    break;
                case 333:
                    message = KeyLookup.Get(1820);
                    break;
                case 334:
                    message = KeyLookup.Get(1836);
                    break;
                case 335:
                    message = KeyLookup.Get(1856);
                    break;
                case 336:
                    message = KeyLookup.Get(1878);
                    break;
                case 337:
                    message = KeyLookup.Get(1900);
                    break;
                case 338:
                    message = KeyLookup.Get(1358);
                    break;
            }

            return message;
        }

        private void ButtonAddSingle_Click(object sender, EventArgs e)
        {
            AddSingleValue();
        }

        private void AddSingleValue()
        {
            // The first use shows the form docked to this window's right edge.
            if (!formSingle.Visible)
            {
                formSingle.Show();
                formSingle.Location = new Point(Location.X + Size.Width, Location.Y);
                formSingle.AddValue(textBoxValue.Text);
                return;
            }

            formSingle.AddValue(textBoxValue.Text);
        }

        private void SaveSingleValues()
        {
            // When hidden, this only shows the form; the save happens on the next call.
            if (!formSingle.Visible)
            {
                formSingle.Show();
                formSingle.Location = new Point(Location.X + Size.Width, Location.Y);
                return;
            }

            formSingle.Save();
        }

        private void FormMain_LocationChanged(object sender, EventArgs e)
        {
            // LocationChanged can fire before InitSettings has created formSingle.
            if (formSingle != null)
                formSingle.Location = new Point(Location.X + Size.Width, Location.Y);
        }

        protected override void WndProc(ref Message m)
        {
            // The base handler runs first so the window handle exists when WM_CREATE registers the
            // hotkeys.
            base.WndProc(ref m);
            switch (m.Msg)
            {
                case WmCreate:
                    AppHotKey.RegKey(this.Handle, HotKeyAddSingle, AppHotKey.KeyModifiers.Ctrl | AppHotKey.KeyModifiers.Shift, Keys.W);
                    AppHotKey.RegKey(this.Handle, HotKeySaveSingle, AppHotKey.KeyModifiers.Ctrl | AppHotKey.KeyModifiers.Shift, Keys.S);
                    break;
                case WmDestroy:
                    AppHotKey.UnRegKey(this.Handle, HotKeyAddSingle);
                    AppHotKey.UnRegKey(this.Handle, HotKeySaveSingle);
                    break;
                case WmHotKey:
                    // WParam carries the id given at registration, so these ids must match the
                    // RegKey calls.
                    switch (m.WParam.ToInt32())
                    {
                        case HotKeyAddSingle:
                            AddSingleValue();
                            break;
                        case HotKeySaveSingle:
                            SaveSingleValues();
                            break;
                    }
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            FmChart = new Chart();
            buttonYZoomIn = new Button();
            buttonYZoomOut = new Button();
            buttonYDown = new Button();
            buttonYUp = new Button();
            buttonXZoomIn = new Button();
            buttonXZoomOut = new Button();
            buttonXBack = new Button();
            buttonXForward = new Button();
            checkBoxPause = new CheckBox();
            buttonRecord = new Button();
            labelRecordTime = new Label();
            textBoxAddr = new TextBox();
            buttonConnect = new Button();
            labelConnectionStatus = new Label();
            labelAddr = new Label();
            comboBoxParity = new ComboBox();
            labelParity = new Label();
            comboBoxBaud = new ComboBox();
            labelBaud = new Label();
            labelPort = new Label();
            comboBoxPort = new ComboBox();
            labelTipsLog = new Label();
            buttonAutoScale = new Button();
            checkBoxAutoScale = new CheckBox();
            labelValueTitle = new Label();
            labelMinTitle = new Label();
            textBoxValue = new TextBox();
            textBoxMin = new TextBox();
            labelMaxTitle = new Label();
            textBoxMax = new TextBox();
            textBoxAverage = new TextBox();
            labelAverageTitle = new Label();
            buttonClearChart = new Button();
            buttonResetAxisX = new Button();
            comboBoxChartType = new ComboBox();
            checkBoxMarker = new CheckBox();
            statusStrip = new StatusStrip();
            statusLabelKindTitle = new ToolStripStatusLabel();
            statusLabelKind = new ToolStripStatusLabel();
            statusSeparator1 = new ToolStripStatusLabel();
            statusLabelConditionTitle = new ToolStripStatusLabel();
            statusLabelCondition = new ToolStripStatusLabel();
            statusSeparator2 = new ToolStripStatusLabel();
            statusLabelSpecTitle = new ToolStripStatusLabel();
            statusLabelSpec = new ToolStripStatusLabel();
            statusSeparator3 = new ToolStripStatusLabel();
            statusLabelRateTitle = new ToolStripStatusLabel();
            statusLabelRate = new ToolStripStatusLabel();
            statusSeparator4 = new ToolStripStatusLabel();
            statusLabelOriginTitle = new ToolStripStatusLabel();
            statusLabelOrigin = new ToolStripStatusLabel();
            statusSeparator5 = new ToolStripStatusLabel();
            statusLabelFailTitle = new ToolStripStatusLabel();
            statusLabelFail = new ToolStripStatusLabel();
            labelStatusText = new Label();
            buttonRegister = new Button();
            buttonUpdate = new Button();
            textBoxStdDev = new TextBox();
            labelStdDevTitle = new Label();
            radioPerHour = new RadioButton();
            radioPerSecond = new RadioButton();
            textBoxFlowRate = new TextBox();
            buttonResetRate = new Button();
            checkBoxHoldRate = new CheckBox();
            labelRateTime = new Label();
            labelRateUnit = new Label();
            buttonResetDevice = new Button();
            buttonSetDeviceCode = new Button();
            buttonAddSingle = new Button();
            ((System.ComponentModel.ISupportInitialize)FmChart).BeginInit();
            statusStrip.SuspendLayout();
            this.SuspendLayout();
            //
            // FmChart
            //
            FmChart.BackSecondaryColor = Color.White;
            FmChart.Location = new Point(12, 33);
            FmChart.Name = KeyLookup.Get(1916);
            FmChart.Palette = ChartColorPalette.Bright;
            FmChart.Size = new Size(800, 600);
            FmChart.TabIndex = 0;
            FmChart.Text = KeyLookup.Get(1916);
            FmChart.Customize += FmChart_Customize;
            //
            // buttonYZoomIn
            //
            buttonYZoomIn.Location = new Point(59, 639);
            buttonYZoomIn.Name = KeyLookup.Get(1930);
            buttonYZoomIn.Size = new Size(40, 30);
            buttonYZoomIn.TabIndex = 1;
            buttonYZoomIn.Text = KeyLookup.Get(1956);
            buttonYZoomIn.UseVisualStyleBackColor = true;
            buttonYZoomIn.Click += ButtonYZoomIn_Click;
            //
            // buttonYZoomOut
            //
            buttonYZoomOut.Location = new Point(59, 675);
            buttonYZoomOut.Name = KeyLookup.Get(1964);
            buttonYZoomOut.Size = new Size(40, 30);
            buttonYZoomOut.TabIndex = 2;
            buttonYZoomOut.Text = KeyLookup.Get(1992);
            buttonYZoomOut.UseVisualStyleBackColor = true;
            buttonYZoomOut.Click += ButtonYZoomOut_Click;
            //
            // buttonYDown
            //
            buttonYDown.Location = new Point(222, 639);
            buttonYDown.Name = KeyLookup.Get(2000);
            buttonYDown.Size = new Size(40, 30);
            buttonYDown.TabIndex = 3;
            buttonYDown.Text = KeyLookup.Get(2030);
            buttonYDown.UseVisualStyleBackColor = true;
            buttonYDown.Click += ButtonYDown_Click;
            //
            // buttonYUp
            //
            buttonYUp.Location = new Point(222, 675);
            buttonYUp.Name = KeyLookup.Get(2036);
            buttonYUp.Size = new Size(40, 30);
            buttonYUp.TabIndex = 4;
            buttonYUp.Text = KeyLookup.Get(2070);
            buttonYUp.UseVisualStyleBackColor = true;
            buttonYUp.Click += ButtonYUp_Click;
            //
            // buttonXZoomIn
            //
            buttonXZoomIn.Location = new Point(105, 656);
            buttonXZoomIn.Name = KeyLookup.Get(2076);
            buttonXZoomIn.Size = new Size(40, 30);
            buttonXZoomIn.TabIndex = 5;
            buttonXZoomIn.Text = KeyLookup.Get(2102);
            buttonXZoomIn.UseVisualStyleBackColor = true;
            buttonXZoomIn.Click += ButtonXZoomIn_Click;
            //
            // buttonXZoomOut
            //
            buttonXZoomOut.Location = new Point(13, 656);
            buttonXZoomOut.Name = KeyLookup.Get(2110);
            buttonXZoomOut.Size = new Size(40, 30);
            buttonXZoomOut.TabIndex = 6;
            buttonXZoomOut.Text = KeyLookup.Get(2138);
            buttonXZoomOut.UseVisualStyleBackColor = true;
            buttonXZoomOut.Click += ButtonXZoomOut_Click;
            //
            // buttonXBack
            //
            buttonXBack.Location = new Point(268, 656);
            buttonXBack.Name = KeyLookup.Get(2146);
            buttonXBack.Size = new Size(40, 30);
            buttonXBack.TabIndex = 8;
            buttonXBack.Text = KeyLookup.Get(2182);
            buttonXBack.UseVisualStyleBackColor = true;
            buttonXBack.Click += ButtonXBack_Click;
            //
            // buttonXForward
            //
            buttonXForward.Location = new Point(176, 656);
            buttonXForward.Name = KeyLookup.Get(2188);
            buttonXForward.Size = new Size(40, 30);
            buttonXForward.TabIndex = 7;
            buttonXForward.Text = KeyLookup.Get(2222);
            buttonXForward.UseVisualStyleBackColor = true;
            buttonXForward.Click += ButtonXForward_Click;
            //
            // checkBoxPause
            //
            checkBoxPause.AutoSize = true;
            checkBoxPause.Location = new Point(576, 683);
            checkBoxPause.Name = KeyLookup.Get(2228);
            checkBoxPause.Size = new Size(48, 16);
            checkBoxPause.TabIndex = 9;
            checkBoxPause.Text = KeyLookup.Get(2250);
            checkBoxPause.UseVisualStyleBackColor = true;
            checkBoxPause.CheckedChanged += CheckBoxPause_CheckedChanged;
            //
            // buttonRecord
            //
            buttonRecord.Location = new Point(820, 216);
            buttonRecord.Name = KeyLookup.Get(2258);
            buttonRecord.Size = new Size(142, 30);
            buttonRecord.TabIndex = 10;
            buttonRecord.Text = KeyLookup.Get(2282);
            buttonRecord.UseVisualStyleBackColor = true;
            buttonRecord.Click += ButtonRecord_Click;
            //
            // labelRecordTime
            //
            labelRecordTime.AutoSize = true;
            labelRecordTime.Font = new Font(KeyLookup.Get(2294), 16f);
            labelRecordTime.Location = new Point(842, 249);
            labelRecordTime.Name = KeyLookup.Get(2302);
            labelRecordTime.Size = new Size(98, 22);
            labelRecordTime.TabIndex = 11;
            labelRecordTime.Text = KeyLookup.Get(348);
            //
            // textBoxAddr
            //
            textBoxAddr.Location = new Point(486, 5);
            textBoxAddr.Name = KeyLookup.Get(2336);
            textBoxAddr.Size = new Size(86, 21);
            textBoxAddr.TabIndex = 21;
            textBoxAddr.TextAlign = HorizontalAlignment.Center;
            //
            // buttonConnect
            //
            buttonConnect.Location = new Point(615, 4);
            buttonConnect.Name = KeyLookup.Get(2354);
            buttonConnect.Size = new Size(75, 23);
            buttonConnect.TabIndex = 20;
            buttonConnect.Text = KeyLookup.Get(458);
            buttonConnect.UseVisualStyleBackColor = true;
            buttonConnect.Click += ButtonConnect_Click;
            //
            // labelConnectionStatus
            //
            labelConnectionStatus.AutoSize = true;
            labelConnectionStatus.ForeColor = Color.Gray;
            labelConnectionStatus.Location = new Point(592, 10);
            labelConnectionStatus.Name = KeyLookup.Get(2382);
            labelConnectionStatus.Size = new Size(17, 12);
            labelConnectionStatus.TabIndex = 19;
            labelConnectionStatus.Text = KeyLookup.Get(2414);
            //
            // labelAddr
            //
            labelAddr.AutoSize = true;
            labelAddr.Location = new Point(427, 9);
            labelAddr.Name = KeyLookup.Get(2420);
            labelAddr.Size = new Size(53, 12);
            labelAddr.TabIndex = 18;
            labelAddr.Text = KeyLookup.Get(2436);
            //
            // comboBoxParity
            //
            comboBoxParity.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxParity.FormattingEnabled = true;
            comboBoxParity.Location = new Point(334, 6);
            comboBoxParity.Name = KeyLookup.Get(2448);
            comboBoxParity.Size = new Size(86, 20);
            comboBoxParity.TabIndex = 17;
            //
            // labelParity
            //
            labelParity.AutoSize = true;
            labelParity.Location = new Point(299, 9);
            labelParity.Name = KeyLookup.Get(2470);
            labelParity.Size = new Size(29, 12);
            labelParity.TabIndex = 16;
            labelParity.Text = KeyLookup.Get(2486);
            //
            // comboBoxBaud
            //
            comboBoxBaud.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxBaud.FormattingEnabled = true;
            comboBoxBaud.Location = new Point(202, 6);
            comboBoxBaud.Name = KeyLookup.Get(2494);
            comboBoxBaud.Size = new Size(86, 20);
            comboBoxBaud.TabIndex = 15;
            //
            // labelBaud
            //
            labelBaud.AutoSize = true;
            labelBaud.Location = new Point(155, 9);
            labelBaud.Name = KeyLookup.Get(2512);
            labelBaud.Size = new Size(41, 12);
            labelBaud.TabIndex = 14;
            labelBaud.Text = KeyLookup.Get(2528);
            //
            // labelPort
            //
            labelPort.AutoSize = true;
            labelPort.Location = new Point(12, 9);
            labelPort.Name = KeyLookup.Get(154);
            labelPort.Size = new Size(41, 12);
            labelPort.TabIndex = 13;
            labelPort.Text = KeyLookup.Get(2538);
            //
            // comboBoxPort
            //
            comboBoxPort.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxPort.FormattingEnabled = true;
            comboBoxPort.Location = new Point(59, 6);
            comboBoxPort.Name = KeyLookup.Get(2548);
            comboBoxPort.Size = new Size(86, 20);
            comboBoxPort.TabIndex = 12;
            //
            // labelTipsLog
            //
            labelTipsLog.Font = new Font(KeyLookup.Get(2294), 12f);
            labelTipsLog.Location = new Point(719, 4);
            labelTipsLog.Name = KeyLookup.Get(2566);
            labelTipsLog.Size = new Size(243, 23);
            labelTipsLog.TabIndex = 22;
            labelTipsLog.Text = KeyLookup.Get(2590);
            labelTipsLog.TextAlign = ContentAlignment.MiddleCenter;
            //
            // buttonAutoScale
            //
            buttonAutoScale.Location = new Point(344, 675);
            buttonAutoScale.Name = KeyLookup.Get(2606);
            buttonAutoScale.Size = new Size(65, 30);
            buttonAutoScale.TabIndex = 23;
            buttonAutoScale.Text = KeyLookup.Get(2626);
            buttonAutoScale.UseVisualStyleBackColor = true;
            buttonAutoScale.Click += ButtonAutoScale_Click;
            //
            // checkBoxAutoScale
            //
            checkBoxAutoScale.AutoSize = true;
            checkBoxAutoScale.Location = new Point(415, 683);
            checkBoxAutoScale.Name = KeyLookup.Get(2636);
            checkBoxAutoScale.Size = new Size(54, 16);
            checkBoxAutoScale.TabIndex = 24;
            checkBoxAutoScale.Text = KeyLookup.Get(2656);
            checkBoxAutoScale.UseVisualStyleBackColor = true;
            checkBoxAutoScale.CheckedChanged += CheckBoxAutoScale_CheckedChanged;
            //
            // labelValueTitle
            //
            labelValueTitle.AutoSize = true;
            labelValueTitle.Location = new Point(819, 36);
            labelValueTitle.Name = KeyLookup.Get(2666);
            labelValueTitle.Size = new Size(41, 12);
            labelValueTitle.TabIndex = 25;
            labelValueTitle.Text = KeyLookup.Get(2682);
            //
            // labelMinTitle
            //
            labelMinTitle.AutoSize = true;
            labelMinTitle.Location = new Point(819, 93);
            labelMinTitle.Name = KeyLookup.Get(2692);
            labelMinTitle.Size = new Size(41, 12);
            labelMinTitle.TabIndex = 26;
            labelMinTitle.Text = KeyLookup.Get(2708);
            //
            // textBoxValue
            //
            textBoxValue.Font = new Font(KeyLookup.Get(2718), 16f);
            textBoxValue.Location = new Point(821, 51);
            textBoxValue.Name = KeyLookup.Get(2726);
            textBoxValue.ReadOnly = true;
            textBoxValue.Size = new Size(141, 32);
            textBoxValue.TabIndex = 28;
            textBoxValue.TextAlign = HorizontalAlignment.Right;
            //
            // textBoxMin
            //
            textBoxMin.Location = new Point(877, 90);
            textBoxMin.Name = KeyLookup.Get(2750);
            textBoxMin.ReadOnly = true;
            textBoxMin.Size = new Size(85, 21);
            textBoxMin.TabIndex = 29;
            textBoxMin.TextAlign = HorizontalAlignment.Right;
            //
            // labelMaxTitle
            //
            labelMaxTitle.AutoSize = true;
            labelMaxTitle.Location = new Point(819, 118);
            labelMaxTitle.Name = KeyLookup.Get(2766);
            labelMaxTitle.Size = new Size(41, 12);
            labelMaxTitle.TabIndex = 27;
            labelMaxTitle.Text = KeyLookup.Get(2782);
            //
            // textBoxMax
            //
            textBoxMax.Location = new Point(877, 115);
            textBoxMax.Name = KeyLookup.Get(2792);
            textBoxMax.ReadOnly = true;
            textBoxMax.Size = new Size(85, 21);
            textBoxMax.TabIndex = 30;
            textBoxMax.TextAlign = HorizontalAlignment.Right;
            //
            // textBoxAverage
            //
            textBoxAverage.Location = new Point(877, 140);
            textBoxAverage.Name = KeyLookup.Get(2808);
            textBoxAverage.ReadOnly = true;
            textBoxAverage.Size = new Size(85, 21);
            textBoxAverage.TabIndex = 39;
            textBoxAverage.TextAlign = HorizontalAlignment.Right;
            //
            // labelAverageTitle
            //
            labelAverageTitle.AutoSize = true;
            labelAverageTitle.Location = new Point(819, 143);
            labelAverageTitle.Name = KeyLookup.Get(2824);
            labelAverageTitle.Size = new Size(41, 12);
            labelAverageTitle.TabIndex = 38;
            labelAverageTitle.Text = KeyLookup.Get(2842);
            //
            // buttonClearChart
            //
            buttonClearChart.Location = new Point(493, 675);
            buttonClearChart.Name = KeyLookup.Get(2852);
            buttonClearChart.Size = new Size(65, 30);
            buttonClearChart.TabIndex = 42;
            buttonClearChart.Text = KeyLookup.Get(2874);
            buttonClearChart.UseVisualStyleBackColor = true;
            buttonClearChart.Click += ButtonClearChart_Click;
            //
            // buttonResetAxisX
            //
            buttonResetAxisX.Location = new Point(344, 639);
            buttonResetAxisX.Name = KeyLookup.Get(2886);
            buttonResetAxisX.Size = new Size(65, 30);
            buttonResetAxisX.TabIndex = 43;
            buttonResetAxisX.Text = KeyLookup.Get(2908);
            buttonResetAxisX.UseVisualStyleBackColor = true;
            buttonResetAxisX.Click += ButtonResetAxisX_Click;
            //
            // comboBoxChartType
            //
            comboBoxChartType.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxChartType.FormattingEnabled = true;
            comboBoxChartType.Items.AddRange(new object[] { KeyLookup.Get(2918), KeyLookup.Get(2926) });
            comboBoxChartType.Location = new Point(493, 645);
            comboBoxChartType.Name = KeyLookup.Get(2938);
            comboBoxChartType.Size = new Size(65, 20);
            comboBoxChartType.TabIndex = 44;
            comboBoxChartType.SelectedIndexChanged += ComboBoxChartType_SelectedIndexChanged;
            //
            // checkBoxMarker
            //
            checkBoxMarker.AutoSize = true;
            checkBoxMarker.Location = new Point(576, 647);
            checkBoxMarker.Name = KeyLookup.Get(2968);
            checkBoxMarker.Size = new Size(60, 16);
            checkBoxMarker.TabIndex = 45;
            checkBoxMarker.Text = KeyLookup.Get(2998);
            checkBoxMarker.UseVisualStyleBackColor = true;
            checkBoxMarker.CheckedChanged += CheckBoxMarker_CheckedChanged;
            //
            // statusStrip
            //
            statusStrip.Items.AddRange(new ToolStripItem[]
            {
                statusLabelKindTitle, statusLabelKind, statusSeparator1, statusLabelConditionTitle, statusLabelCondition,
                statusSeparator2, statusLabelSpecTitle, statusLabelSpec, statusSeparator3, statusLabelRateTitle,
                statusLabelRate, statusSeparator4, statusLabelOriginTitle, statusLabelOrigin, statusSeparator5,
                statusLabelFailTitle, statusLabelFail
            });
            statusStrip.Location = new Point(0, 722);
            statusStrip.Name = KeyLookup.Get(3008);
            statusStrip.Size = new Size(977, 22);
            statusStrip.TabIndex = 46;
            statusStrip.Text = KeyLookup.Get(3026);
            //
            // statusLabelKindTitle
            //
            statusLabelKindTitle.Name = KeyLookup.Get(3054);
            statusLabelKindTitle.Size = new Size(35, 17);
            statusLabelKindTitle.Text = KeyLookup.Get(3100);
            //
            // statusLabelKind
            //
            statusLabelKind.Name = KeyLookup.Get(3110);
            statusLabelKind.Size = new Size(56, 17);
            statusLabelKind.Text = KeyLookup.Get(3132);
            //
            // statusSeparator1
            //
            statusSeparator1.Name = KeyLookup.Get(3156);
            statusSeparator1.Size = new Size(11, 17);
            statusSeparator1.Text = KeyLookup.Get(3204);
            //
            // statusLabelConditionTitle
            //
            statusLabelConditionTitle.Name = KeyLookup.Get(3210);
            statusLabelConditionTitle.Size = new Size(59, 17);
            statusLabelConditionTitle.Text = KeyLookup.Get(3256);
            //
            // statusLabelCondition
            //
            statusLabelCondition.AutoSize = false;
            statusLabelCondition.Name = KeyLookup.Get(3270);
            statusLabelCondition.Size = new Size(60, 17);
            statusLabelCondition.Text = KeyLookup.Get(3296);
            //
            // statusSeparator2
            //
            statusSeparator2.Name = KeyLookup.Get(3310);
            statusSeparator2.Size = new Size(11, 17);
            statusSeparator2.Text = KeyLookup.Get(3204);
            //
            // statusLabelSpecTitle
            //
            statusLabelSpecTitle.Name = KeyLookup.Get(3356);
            statusLabelSpecTitle.Size = new Size(59, 17);
            statusLabelSpecTitle.Text = KeyLookup.Get(3402);
            //
            // statusLabelSpec
            //
            statusLabelSpec.AutoSize = false;
            statusLabelSpec.Name = KeyLookup.Get(3416);
            statusLabelSpec.Size = new Size(80, 17);
            statusLabelSpec.Text = KeyLookup.Get(322);
            //
            // statusSeparator3
            //
            statusSeparator3.Name = KeyLookup.Get(3436);
            statusSeparator3.Size = new Size(11, 17);
            statusSeparator3.Text = KeyLookup.Get(3204);
            //
            // statusLabelRateTitle
            //
            statusLabelRateTitle.Name = KeyLookup.Get(3482);
            statusLabelRateTitle.Size = new Size(59, 17);
            statusLabelRateTitle.Text = KeyLookup.Get(3528);
            //
            // statusLabelRate
            //
            statusLabelRate.AutoSize = false;
            statusLabelRate.Name = KeyLookup.Get(3542);
            statusLabelRate.Size = new Size(30, 17);
            statusLabelRate.Text = KeyLookup.Get(368);
            //
            // statusSeparator4
            //
            statusSeparator4.Name = KeyLookup.Get(3560);
            statusSeparator4.Size = new Size(11, 17);
            statusSeparator4.Text = KeyLookup.Get(3204);
            //
            // statusLabelOriginTitle
            //
            statusLabelOriginTitle.Name = KeyLookup.Get(3606);
            statusLabelOriginTitle.Size = new Size(59, 17);
            statusLabelOriginTitle.Text = KeyLookup.Get(3654);
            //
            // statusLabelOrigin
            //
            statusLabelOrigin.AutoSize = false;
            statusLabelOrigin.Name = KeyLookup.Get(3668);
            statusLabelOrigin.Size = new Size(22, 17);
            statusLabelOrigin.Text = KeyLookup.Get(3690);
            //
            // statusSeparator5
            //
            statusSeparator5.Name = KeyLookup.Get(3698);
            statusSeparator5.Size = new Size(11, 17);
            statusSeparator5.Text = KeyLookup.Get(3204);
            //
            // statusLabelFailTitle
            //
            statusLabelFailTitle.Name = KeyLookup.Get(3744);
            statusLabelFailTitle.Size = new Size(107, 17);
            statusLabelFailTitle.Text = KeyLookup.Get(3790);
            //
            // statusLabelFail
            //
            statusLabelFail.Name = KeyLookup.Get(3812);
            statusLabelFail.Size = new Size(18, 17);
            statusLabelFail.Text = KeyLookup.Get(3690);
            //
            // labelStatusText
            //
            labelStatusText.Location = new Point(912, 36);
            labelStatusText.Name = KeyLookup.Get(3842);
            labelStatusText.Size = new Size(50, 12);
            labelStatusText.TabIndex = 47;
            labelStatusText.Text = KeyLookup.Get(3862);
            labelStatusText.TextAlign = ContentAlignment.MiddleRight;
            //
            // buttonRegister
            //
            buttonRegister.Location = new Point(821, 537);
            buttonRegister.Name = KeyLookup.Get(3874);
            buttonRegister.Size = new Size(65, 30);
            buttonRegister.TabIndex = 48;
            buttonRegister.Text = KeyLookup.Get(3914);
            buttonRegister.UseVisualStyleBackColor = true;
            buttonRegister.Visible = false;
            buttonRegister.Click += ButtonRegister_Click;
            //
            // buttonUpdate
            //
            buttonUpdate.Location = new Point(897, 537);
            buttonUpdate.Name = KeyLookup.Get(3926);
            buttonUpdate.Size = new Size(65, 30);
            buttonUpdate.TabIndex = 49;
            buttonUpdate.Text = KeyLookup.Get(3960);
            buttonUpdate.UseVisualStyleBackColor = true;
            buttonUpdate.Click += ButtonUpdate_Click;
            //
            // textBoxStdDev
            //
            textBoxStdDev.Location = new Point(877, 165);
            textBoxStdDev.Name = KeyLookup.Get(3972);
            textBoxStdDev.ReadOnly = true;
            textBoxStdDev.Size = new Size(85, 21);
            textBoxStdDev.TabIndex = 51;
            textBoxStdDev.TextAlign = HorizontalAlignment.Right;
            //
            // labelStdDevTitle
            //
            labelStdDevTitle.AutoSize = true;
            labelStdDevTitle.Location = new Point(819, 168);
            labelStdDevTitle.Name = KeyLookup.Get(3986);
            labelStdDevTitle.Size = new Size(41, 12);
            labelStdDevTitle.TabIndex = 50;
            labelStdDevTitle.Text = KeyLookup.Get(4002);
            //
            // radioPerHour
            //
            radioPerHour.AutoSize = true;
            radioPerHour.Checked = true;
            radioPerHour.Location = new Point(821, 391);
            radioPerHour.Name = KeyLookup.Get(4012);
            radioPerHour.Size = new Size(47, 16);
            radioPerHour.TabIndex = 52;
            radioPerHour.TabStop = true;
            radioPerHour.Text = KeyLookup.Get(4024);
            radioPerHour.UseVisualStyleBackColor = true;
            //
            // radioPerSecond
            //
            radioPerSecond.AutoSize = true;
            radioPerSecond.Location = new Point(867, 391);
            radioPerSecond.Name = KeyLookup.Get(4032);
            radioPerSecond.Size = new Size(47, 16);
            radioPerSecond.TabIndex = 53;
            radioPerSecond.Text = KeyLookup.Get(4046);
            radioPerSecond.UseVisualStyleBackColor = true;
            //
            // textBoxFlowRate
            //
            textBoxFlowRate.Location = new Point(821, 412);
            textBoxFlowRate.Name = KeyLookup.Get(4054);
            textBoxFlowRate.ReadOnly = true;
            textBoxFlowRate.Size = new Size(109, 21);
            textBoxFlowRate.TabIndex = 55;
            textBoxFlowRate.TextAlign = HorizontalAlignment.Right;
            //
            // buttonResetRate
            //
            buttonResetRate.Location = new Point(821, 437);
            buttonResetRate.Name = KeyLookup.Get(4066);
            buttonResetRate.Size = new Size(141, 30);
            buttonResetRate.TabIndex = 56;
            buttonResetRate.Text = KeyLookup.Get(4090);
            buttonResetRate.UseVisualStyleBackColor = true;
            buttonResetRate.Click += ButtonResetRate_Click;
            //
            // checkBoxHoldRate
            //
            checkBoxHoldRate.AutoSize = true;
            checkBoxHoldRate.Location = new Point(914, 391);
            checkBoxHoldRate.Name = KeyLookup.Get(4098);
            checkBoxHoldRate.Size = new Size(48, 16);
            checkBoxHoldRate.TabIndex = 57;
            checkBoxHoldRate.Text = KeyLookup.Get(4122);
            checkBoxHoldRate.UseVisualStyleBackColor = true;
            //
            // labelRateTime
            //
            labelRateTime.AutoSize = true;
            labelRateTime.Font = new Font(KeyLookup.Get(2294), 16f);
            labelRateTime.Location = new Point(842, 470);
            labelRateTime.Name = KeyLookup.Get(4130);
            labelRateTime.Size = new Size(98, 22);
            labelRateTime.TabIndex = 58;
            labelRateTime.Text = KeyLookup.Get(348);
            //
            // labelRateUnit
            //
            labelRateUnit.AutoSize = true;
            labelRateUnit.Location = new Point(934, 416);
            labelRateUnit.Name = KeyLookup.Get(4152);
            labelRateUnit.Size = new Size(23, 12);
            labelRateUnit.TabIndex = 59;
            labelRateUnit.Text = KeyLookup.Get(368);
            //
            // buttonResetDevice
            //
            buttonResetDevice.Location = new Point(673, 639);
            buttonResetDevice.Name = KeyLookup.Get(4174);
            buttonResetDevice.Size = new Size(65, 30);
            buttonResetDevice.TabIndex = 60;
            buttonResetDevice.Text = KeyLookup.Get(4194);
            buttonResetDevice.UseVisualStyleBackColor = true;
            buttonResetDevice.Click += ButtonResetDevice_Click;
            //
            // buttonSetDeviceCode
            //
            buttonSetDeviceCode.Location = new Point(673, 675);
            buttonSetDeviceCode.Name = KeyLookup.Get(4202);
            buttonSetDeviceCode.Size = new Size(81, 30);
            buttonSetDeviceCode.TabIndex = 61;
            buttonSetDeviceCode.Text = KeyLookup.Get(4228);
            buttonSetDeviceCode.UseVisualStyleBackColor = true;
            buttonSetDeviceCode.Click += ButtonSetDeviceCode_Click;
            //
            // buttonAddSingle
            //
            buttonAddSingle.Location = new Point(821, 311);
            buttonAddSingle.Name = KeyLookup.Get(4242);
            buttonAddSingle.Size = new Size(142, 30);
            buttonAddSingle.TabIndex = 62;
            buttonAddSingle.Text = KeyLookup.Get(4278);
            buttonAddSingle.UseVisualStyleBackColor = true;
            buttonAddSingle.Click += ButtonAddSingle_Click;
            //
            // FormMain
            //
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(977, 744);
            this.Controls.Add(buttonAddSingle);
            this.Controls.Add(buttonSetDeviceCode);
            this.Controls.Add(buttonResetDevice);
            this.Controls.Add(labelRateUnit);
            this.Controls.Add(labelRateTime);
            this.Controls.Add(checkBoxHoldRate);
            this.Controls.Add(buttonResetRate);
            this.Controls.Add(textBoxFlowRate);
            this.Controls.Add(radioPerSecond);
            this.Controls.Add(radioPerHour);
            this.Controls.Add(textBoxStdDev);
            this.Controls.Add(labelStdDevTitle);
            this.Controls.Add(buttonUpdate);
            this.Controls.Add(buttonRegister);
            this.Controls.Add(labelStatusText);
            this.Controls.Add(statusStrip);
            this.Controls.Add(checkBoxMarker);
            this.Controls.Add(comboBoxChartType);
            this.Controls.Add(buttonResetAxisX);
            this.Controls.Add(buttonClearChart);
            this.Controls.Add(textBoxAverage);
            this.Controls.Add(labelAverageTitle);
            this.Controls.Add(textBoxMax);
            this.Controls.Add(textBoxMin);
            this.Controls.Add(textBoxValue);
            this.Controls.Add(labelMaxTitle);
            this.Controls.Add(labelMinTitle);
            this.Controls.Add(labelValueTitle);
            this.Controls.Add(checkBoxAutoScale);
            this.Controls.Add(buttonAutoScale);
            this.Controls.Add(labelTipsLog);
            this.Controls.Add(textBoxAddr);
            this.Controls.Add(buttonConnect);
            this.Controls.Add(labelConnectionStatus);
            this.Controls.Add(labelAddr);
            this.Controls.Add(comboBoxParity);
            this.Controls.Add(labelParity);
            this.Controls.Add(comboBoxBaud);
            this.Controls.Add(labelBaud);
            this.Controls.Add(labelPort);
            this.Controls.Add(comboBoxPort);
            this.Controls.Add(labelRecordTime);
            this.Controls.Add(buttonRecord);
            this.Controls.Add(checkBoxPause);
            this.Controls.Add(buttonXBack);
            this.Controls.Add(buttonXForward);
            this.Controls.Add(buttonXZoomOut);
            this.Controls.Add(buttonXZoomIn);
            this.Controls.Add(buttonYUp);
            this.Controls.Add(buttonYDown);
            this.Controls.Add(buttonYZoomOut);
            this.Controls.Add(buttonYZoomIn);
            this.Controls.Add(FmChart);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject(KeyLookup.Get(4290));
            this.Name = KeyLookup.Get(4314);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = KeyLookup.Get(4334);
            this.FormClosing += FormMain_FormClosing;
            this.Load += FormMain_Load;
            this.LocationChanged += FormMain_LocationChanged;
            ((System.ComponentModel.ISupportInitialize)FmChart).EndInit();
            statusStrip.ResumeLayout(false);
            statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
