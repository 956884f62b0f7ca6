using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using ModbusSerial;
using SettingKeys;
using Xunit;

namespace talleza.Tests
{
    // One test for each thing a user does, against the stand-ins that stubs/start-stubs.sh starts.
    public class JobTests
    {
        [Fact]
        public void Connect_SavesSettingsOpensAndCloses()
        {
            // Each test opens its own form and closes it in finally, so a failed assert leaves no
            // port open for the next test.
            var form = Ui.Open();
            try
            {
                Ui.Connect(form, Ui.CardPort, "x");
                var log = Ui.Get<Label>(form, "labelTipsLog");
                Assert.True(ModbusSerialService.IsPortOpen());
                Assert.Equal(KeyLookup.Get(488), log.Text);
                Assert.Equal(Color.Green, log.ForeColor);
                Assert.Equal(KeyLookup.Get(480), Ui.Get<Button>(form, "buttonConnect").Text);
                Assert.Equal("1", Ui.Get<TextBox>(form, "textBoxAddr").Text);
                // Reload rereads the stored settings, so these asserts check what Connect saved
                // and not only the values in memory.
                Properties.Settings.Default.Reload();
                Assert.Equal(Ui.CardPort, Properties.Settings.Default.Port);
                Assert.Equal(20, Properties.Settings.Default.Baud);
                Assert.Equal(1, Properties.Settings.Default.Addr);

                Ui.Click(form, "buttonConnect");
                Assert.False(ModbusSerialService.IsPortOpen());
                Assert.Equal(KeyLookup.Get(466), log.Text);
                Assert.Equal(Color.Red, log.ForeColor);
                Assert.Equal(KeyLookup.Get(458), Ui.Get<Button>(form, "buttonConnect").Text);

                Ui.Pump(300);  // a read under way on the closed port ends before its descriptor number is reused
                // This port does not exist, so the connect fails and the port stays closed.
                Ui.Connect(form, "/dev/ttyUSB99");
                Assert.False(ModbusSerialService.IsPortOpen());
                Assert.Equal(KeyLookup.Get(502), log.Text);
                Assert.Equal(Color.Red, log.ForeColor);
            }
            finally
            {
                Ui.Close(form);
            }
        }

        [Fact]
        public void LiveReading_ShowsStatusValuesAndCurve()
        {
            var form = Ui.Open();
            Control.CheckForIllegalCrossThreadCalls = true;  // the status strip is set on its own thread
            try
            {
                // This is unchecked before the first points arrive, so autoscaling does not
                // replace the Y labels checked below.
                Ui.Get<CheckBox>(form, "checkBoxAutoScale").Checked = false;
                Ui.Connect(form, Ui.CardPort);
                var chart = Ui.Get<Chart>(form, "FmChart");
                Assert.True(Ui.Until(() => chart.Series[KeyLookup.Get(310)].Points.Count > 5));
                Assert.Equal("-100000.00" + BinaryRecords.PackedRecord.FifthGroupLabels[0],  // the Y labels take the card's unit and digits
                    chart.ChartAreas[KeyLookup.Get(310)].AxisY.CustomLabels[0].Text);
                Assert.True(Ui.Until(() => Ui.Get<TextBox>(form, "textBoxStdDev").Text != ""));
                Assert.Equal(KeyLookup.Get(5156), Ui.Get<ToolStripStatusLabel>(form, "statusLabelKind").Text);
                Assert.Equal("12.34" + KeyLookup.Get(296), Ui.Get<ToolStripStatusLabel>(form, "statusLabelCondition").Text);
                Assert.Equal("10", Ui.Get<ToolStripStatusLabel>(form, "statusLabelRate").Text);
                Assert.Equal("0", Ui.Get<ToolStripStatusLabel>(form, "statusLabelOrigin").Text);
                Assert.Equal("25.5" + KeyLookup.Get(342), Ui.Get<Label>(form, "labelStatusText").Text);
                Assert.StartsWith("A01", Ui.Get<string>(form, "deviceCode"));
                string value = Ui.Get<TextBox>(form, "textBoxValue").Text;
                Assert.EndsWith(BinaryRecords.PackedRecord.FifthGroupLabels[0], value);
                double number = double.Parse(value.Substring(0, value.Length - BinaryRecords.PackedRecord.FifthGroupLabels[0].Length));
                Assert.InRange(number, 70, 130);
                Assert.InRange(double.Parse(Ui.Get<TextBox>(form, "textBoxMin").Text), 70, 130);
            }
            finally
            {
                // Restored in finally so that later tests do not run with the cross-thread check
                // on.
                Control.CheckForIllegalCrossThreadCalls = false;
                Ui.Close(form);
            }
        }

        [Fact]
        public void LiveReading_OverRangeAndFailedReads()
        {
            var form = Ui.Open();
            try
            {
                Ui.Connect(form, Ui.OverPort);
                Assert.True(Ui.Until(() => Ui.Get<ToolStripStatusLabel>(form, "statusLabelKind").Text == KeyLookup.Get(5136)));
                Assert.True(Ui.Until(() => Ui.Get<TextBox>(form, "textBoxValue").Text == KeyLookup.Get(322)));
                Assert.Equal(KeyLookup.Get(5310), Ui.Get<ToolStripStatusLabel>(form, "statusLabelSpec").Text);

                Properties.Settings.Default.Addr = 9;     // the card does not answer: reads fail
                var failed = Ui.Get<ToolStripStatusLabel>(form, "statusLabelFail");
                Assert.True(Ui.Until(() => failed.Text == "1"));
                // Raises the form's own failure count so that deviceHeader is cleared within the
                // 25 s wait below.
                Ui.Set(form, "cacheReadValueFail", 195);
                Assert.True(Ui.Until(() => Ui.Get<object>(form, "deviceHeader") == null, 25000));
                Assert.True(int.Parse(failed.Text) >= 5);
                Properties.Settings.Default.Addr = 1;
                // Once the card answers again, the header comes back without reconnecting.
                Assert.True(Ui.Until(() => Ui.Get<object>(form, "deviceHeader") != null));
            }
            finally
            {
                // Undoes the in-memory Addr change, so later tests use the stored address.
                Properties.Settings.Default.Reload();
                Ui.Close(form);
            }
        }

        [Fact]
        public void ChartView_ZoomShiftScaleAndStyle()
        {
            var form = Ui.Open();
            try
            {
                Ui.Connect(form, Ui.CardPort);
                var chart = Ui.Get<Chart>(form, "FmChart");
                var series = chart.Series[KeyLookup.Get(310)];
                var axisX = chart.ChartAreas[KeyLookup.Get(310)].AxisX;
                var axisY = chart.ChartAreas[KeyLookup.Get(310)].AxisY;
                Assert.True(Ui.Until(() => series.Points.Count > 10));

                Ui.Click(form, "buttonYZoomIn");
                double top = axisY.Maximum;
                Assert.False(Ui.Get<CheckBox>(form, "checkBoxAutoScale").Checked);
                Ui.Click(form, "buttonYZoomOut");
                Assert.True(axisY.Maximum > top);
                Ui.Click(form, "buttonYZoomIn");
                // Zoom out and zoom in are exact inverses, so the maximum comes back equal and not
                // just close.
                Assert.Equal(top, axisY.Maximum);
                double step = axisY.Interval;
                Ui.Click(form, "buttonYUp");
                // A shift moves the maximum by exactly one Y interval.
                Assert.Equal(top + step, axisY.Maximum);
                Ui.Click(form, "buttonYDown");
                Assert.Equal(top, axisY.Maximum);

                Ui.Click(form, "buttonAutoScale");
                // Auto scale fits the range around every point now in the series.
                Assert.InRange(series.Points.FindMaxByValue().YValues[0], axisY.Minimum, axisY.Maximum);
                Assert.InRange(series.Points.FindMinByValue().YValues[0], axisY.Minimum, axisY.Maximum);
                Ui.Click(form, "buttonYZoomIn");
                Ui.Click(form, "buttonYZoomIn");
                top = axisY.Maximum;
                Ui.Get<CheckBox>(form, "checkBoxAutoScale").Checked = true;
                // Checking autoscale again lets the readings rescale the zoomed axis within 3 s.
                Assert.True(Ui.Until(() => axisY.Maximum != top, 3000));

                Assert.Equal(0, axisX.Minimum);
                double right = axisX.Maximum;
                Ui.Click(form, "buttonXZoomOut");
                Assert.True(axisX.Maximum > right);
                Ui.Click(form, "buttonXZoomIn");
                Assert.Equal(right, axisX.Maximum);
                Ui.Click(form, "buttonXForward");
                Assert.True(Ui.Get<CheckBox>(form, "checkBoxPause").Checked);
                Assert.True(axisX.Minimum > 0);
                Ui.Click(form, "buttonXBack");
                Assert.Equal(0, axisX.Minimum);
                // The first wait lets a reading already under way land. After it, a paused chart
                // must gain no points.
                Ui.Pump(100);
                int paused = series.Points.Count;
                Ui.Pump(500);
                Assert.Equal(paused, series.Points.Count);

                Ui.Click(form, "buttonXZoomOut");
                Ui.Click(form, "buttonResetAxisX");
                // Reset returns X to its width from before the zoom-out.
                Assert.Equal(right, axisX.Maximum);
                Ui.Get<CheckBox>(form, "checkBoxPause").Checked = false;
                // Points must come back before the clear, or the empty check would prove nothing.
                Assert.True(Ui.Until(() => series.Points.Count > 0));
                Ui.Click(form, "buttonClearChart");
                Assert.Empty(series.Points);

                Ui.Get<ComboBox>(form, "comboBoxChartType").SelectedIndex = 1;
                Assert.Equal(SeriesChartType.Spline, series.ChartType);
                Ui.Get<ComboBox>(form, "comboBoxChartType").SelectedIndex = 0;
                Assert.Equal(SeriesChartType.Line, series.ChartType);
                Ui.Get<CheckBox>(form, "checkBoxMarker").Checked = true;
                Assert.Equal(MarkerStyle.Star4, series.MarkerStyle);
            }
            finally
            {
                Ui.Close(form);
            }
        }

        [Fact]
        public void Record_WritesHeadRowsAndSummary()
        {
            // A unique temp file per run, so a file left by an earlier failure cannot be taken for
            // this run's output.
            string path = Path.Combine(Path.GetTempPath(), "talleza-record-" + Guid.NewGuid().ToString("N") + ".csv");
            var form = Ui.Open();
            try
            {
                Ui.Connect(form, Ui.CardPort);
                Assert.True(Ui.Until(() => Ui.Get<string>(form, "deviceCode") != ""));
                string done = null;
                // The sample dialog is modal, so its answer is queued before the click that opens
                // it; otherwise the click would block.
                Ui.Answer(sample =>
                {
                    Ui.Get<NumericUpDown>(sample, "numericHour").Value = 0;
                    Ui.Get<NumericUpDown>(sample, "numericMinute").Value = 0;
                    Ui.Get<NumericUpDown>(sample, "numericSecond").Text = "2";     // typed, as a user does
                    Ui.Get<CheckBox>(sample, "checkBoxSpan").Checked = false;
                    Ui.Get<RadioButton>(sample, "radioUtf8").Checked = true;
                    Ui.AnswerSave(path);
                    Ui.Get<Button>(sample, "btnOk").PerformClick();
                });
                Ui.Click(form, "buttonRecord");
                Assert.Equal(KeyLookup.Get(644), Ui.Get<Button>(form, "buttonRecord").Text);
                // Recording runs on after the click returns, so the closing message is answered
                // only now.
                Ui.AnswerMessage(text => done = text);
                Assert.True(Ui.Until(() => done != null));
                Assert.Equal(KeyLookup.Get(656), done);
                Assert.True(Ui.Until(() => Ui.Get<Button>(form, "buttonRecord").Text == KeyLookup.Get(668)));
                // The dialog choices are saved: the typed 2 seconds, and the UTF-8 choice as IsGbk
                // false.
                Properties.Settings.Default.Reload();
                Assert.Equal(2, Properties.Settings.Default.SampleSecond);
                Assert.False(Properties.Settings.Default.IsGbk);

                string[] lines = File.ReadAllLines(path, System.Text.Encoding.UTF8);
                Assert.StartsWith(KeyLookup.Get(6038), lines[0]);
                Assert.StartsWith(KeyLookup.Get(6130) + "10", lines[2]);
                Assert.Equal(KeyLookup.Get(6156) + "0.01" + BinaryRecords.PackedRecord.FifthGroupLabels[0], lines[3]);
                Assert.Equal(KeyLookup.Get(6166).TrimEnd(), lines[5]);
                // Data rows start at lines[7] and end at the first blank line, which comes before
                // the summary.
                var rows = lines.Skip(7).TakeWhile(line => line != "").ToList();
                // Two seconds at the rate of 10 shown in lines[2] gives about 20 rows. The 15 to
                // 25 range allows for timer drift.
                Assert.InRange(rows.Count, 15, 25);
                Assert.StartsWith("1" + KeyLookup.Get(6258), rows[0]);
                Assert.Contains(KeyLookup.Get(6196) + rows.Count, lines);
                Assert.StartsWith(KeyLookup.Get(6246), lines.Last());

                File.Delete(path);
                done = null;
                // The saved 2 s length is still running when the window is closed after 0.5 s.
                Ui.Answer(sample => { Ui.AnswerSave(path); Ui.Get<Button>(sample, "btnOk").PerformClick(); });
                Ui.Click(form, "buttonRecord");
                Assert.True(Ui.Get<bool>(form, "isRecording"));
                Ui.Pump(500);
                Ui.AnswerMessage(text => done = text);
                form.Close();     // closing the window while recording finishes the file
                // This is checked right after Close with no wait, because closing writes the
                // summary and shows the message before it returns.
                Assert.Equal(KeyLookup.Get(656), done);
                Assert.StartsWith(KeyLookup.Get(6246), File.ReadAllLines(path).Last());
            }
            finally
            {
                Ui.Close(form);
                File.Delete(path);
            }
        }

        [Fact]
        public void SingleValues_AddByButtonAndHotKeySaveAndClear()
        {
            string path = Path.Combine(Path.GetTempPath(), "talleza-single-" + Guid.NewGuid().ToString("N") + ".csv");
            var form = Ui.Open();
            try
            {
                Ui.Connect(form, Ui.CardPort);
                var value = Ui.Get<TextBox>(form, "textBoxValue");
                Assert.True(Ui.Until(() => value.Text.EndsWith(BinaryRecords.PackedRecord.FifthGroupLabels[0])));
                // The form keeps one instance of the single-value window; closing it later only
                // hides it.
                var single = Ui.Get<FormSingle>(form, "formSingle");
                var values = Ui.Get<System.Collections.Generic.List<string>>(single, "valueList");
                Ui.Click(form, "buttonAddSingle");
                Assert.True(single.Visible);
                // 0x0312 is WM_HOTKEY, and calling WndProc directly acts as a press of the
                // registered key. This id adds the current value, taking the count to 2.
                Ui.Call(form, "WndProc", Message.Create(form.Handle, 0x0312, (IntPtr)203009, IntPtr.Zero));
                Assert.Equal(2, values.Count);
                string second = values[1];
                Assert.Equal(value.Text, second);

                string saved = null;
                // The message box follows the save dialog, so its answer is queued once the save
                // dialog is answered.
                Ui.AnswerSave(path, () => Ui.AnswerMessage(text => saved = text));
                // This hot key id saves the list, and a successful save empties it.
                Ui.Call(form, "WndProc", Message.Create(form.Handle, 0x0312, (IntPtr)203010, IntPtr.Zero));
                Assert.True(Ui.Until(() => saved != null));
                Assert.Equal(KeyLookup.Get(4976), saved);
                Assert.Empty(values);
                string[] lines = File.ReadAllLines(path, System.Text.Encoding.GetEncoding("GBK"));
                Assert.Equal(3, lines.Length);
                Assert.Equal(KeyLookup.Get(4918), lines[0]);
                Assert.StartsWith("2" + KeyLookup.Get(4948), lines[2]);
                // The saved row ends with the second value, including its unit.
                Assert.EndsWith(KeyLookup.Get(4958) + second + KeyLookup.Get(4970), lines[2]);

                Ui.Click(form, "buttonAddSingle");
                string refused = null;
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None))  // the file cannot be written
                {
                    // The file already exists, so a replace prompt comes between the save dialog
                    // and the failure message.
                    Ui.AnswerSave(path, () => Ui.Answer(replace => { Ui.AnswerMessage(text => refused = text); replace.DialogResult = DialogResult.OK; }));
                    Ui.Get<Button>(single, "btnSave").PerformClick();
                    Assert.True(Ui.Until(() => refused != null));
                }
                Assert.Equal(KeyLookup.Get(4988), refused);
                // A failed save keeps the value in the list.
                Assert.Single(values);

                Ui.Get<Button>(single, "btnClear").PerformClick();
                Assert.Empty(values);
                Ui.Click(form, "buttonAddSingle");
                string asked = null;
                // Closing the window while it still holds values asks first; Yes discards them and
                // hides the window.
                Ui.AnswerMessage(text => asked = text, DialogResult.Yes);
                single.Close();
                Assert.Equal(KeyLookup.Get(4834), asked);
                Assert.Empty(values);
                Assert.False(single.Visible);
            }
            finally
            {
                Ui.Close(form);
                File.Delete(path);
            }
        }

        [Fact]
        public void Accumulation_ComputesHoldsAndResets()
        {
            var form = Ui.Open();
            try
            {
                Ui.Connect(form, Ui.FlowPort);
                var amount = Ui.Get<TextBox>(form, "textBoxFlowRate");
                var unit = Ui.Get<Label>(form, "labelRateUnit");
                // The unit starts in the per-hour set and moves to the per-second set below.
                Assert.True(Ui.Until(() => BinaryRecords.PackedRecord.HourUnitNames.Contains(unit.Text)));
                Assert.True(Ui.Until(() => double.Parse(amount.Text) > 0));

                Ui.Get<CheckBox>(form, "checkBoxHoldRate").Checked = true;
                string held = amount.Text;
                // While held, the shown amount does not change over several readings.
                Ui.Pump(800);
                Assert.Equal(held, amount.Text);
                Ui.Get<CheckBox>(form, "checkBoxHoldRate").Checked = false;
                Assert.True(Ui.Until(() => amount.Text != held));

                Ui.Get<RadioButton>(form, "radioPerSecond").Checked = true;
                Assert.True(Ui.Until(() => BinaryRecords.PackedRecord.SecondUnitNames.Contains(unit.Text)));

                // Waits so that writes from earlier readings are logged before counting; a later
                // entry then proves the reset reached the device.
                Ui.Pump(1500);
                int resets = Ui.Count(Ui.DeviceLog(Ui.FlowPort), "at 12288");
                Ui.Get<CheckBox>(form, "checkBoxHoldRate").Checked = true;
                Ui.Click(form, "buttonResetRate");
                // Resetting also releases the hold, so the new amount is shown.
                Assert.False(Ui.Get<CheckBox>(form, "checkBoxHoldRate").Checked);
                Assert.True(Ui.Until(() => Ui.Count(Ui.DeviceLog(Ui.FlowPort), "at 12288") > resets));
                Assert.True(Ui.Until(() => Ui.Get<Label>(form, "labelRateTime").Text == KeyLookup.Get(348)));
            }
            finally
            {
                Ui.Close(form);
            }
        }

        [Fact]
        public void DeviceCommands_ResetAndSetCode()
        {
            var form = Ui.Open();
            try
            {
                string said = null;
                Ui.AnswerMessage(text => said = text);
                // Not connected yet, so the command only gives a message.
                Ui.Click(form, "buttonResetDevice");
                Assert.Equal(KeyLookup.Get(706), said);

                Ui.Connect(form, Ui.CardPort);
                Assert.True(Ui.Until(() => Ui.Get<string>(form, "deviceCode").StartsWith("A01")));
                int resets = Ui.Count(Ui.DeviceLog(Ui.CardPort), "reset:");
                Ui.Click(form, "buttonResetDevice");
                Assert.True(Ui.Until(() => Ui.Count(Ui.DeviceLog(Ui.CardPort), "reset:") > resets));

                void AnswerCode(string code)
                {
                    said = null;
                    Ui.Answer(input =>
                    {
                        Ui.AnswerMessage(text => said = text);
                        Ui.Get<TextBox>(input, "textBoxValue").Text = code;
                        Ui.Get<Button>(input, "btnOk").PerformClick();
                    });
                }

                // A four-character code is refused with its own message and never read back. "A01"
                // comes last to restore the card's code for later tests.
                foreach (var code in new[] { "B7", "ABCD", "A01" })
                {
                    AnswerCode(code);
                    var pause = Ui.Get<CheckBox>(form, "checkBoxPause");
                    pause.Checked = true;      // the write shares the port with the reading timer
                    // Lets a reading already under way finish before the write.
                    Ui.Pump(200);
                    Ui.Click(form, "buttonSetDeviceCode");
                    pause.Checked = false;
                    Assert.Equal(KeyLookup.Get(code.Length > 3 ? 1482 : 1438), said);
                    if (code.Length <= 3)
                        Assert.True(Ui.Until(() => Ui.Get<string>(form, "deviceCode") == code));
                }

                Properties.Settings.Default.Addr = 9;     // the card does not answer: the write fails
                AnswerCode("B7");
                Ui.Click(form, "buttonSetDeviceCode");
                Assert.Equal(KeyLookup.Get(1460), said);
            }
            finally
            {
                // Restores the stored address changed above.
                Properties.Settings.Default.Reload();
                Ui.Close(form);
            }
        }

        [Fact]
        public void UpdateCheck_StartsUpdaterOrSaysUnreachable()
        {
            string updater = Application.StartupPath + KeyLookup.Get(1204);
            string built = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(updater));
            // The updater is copied beside the app only when missing, and deleted in finally only
            // if this test put it there.
            bool copied = !File.Exists(updater);
            if (copied)
                File.Copy(built, updater);
            string log = Path.Combine(Path.GetDirectoryName(updater), "SoftUpdate.log");
            // Old log lines would let the check below pass without this run.
            File.Delete(log);
            var form = Ui.Open();
            try
            {
                Ui.Click(form, "buttonUpdate");
                // Starting the updater leaves the main window open.
                Assert.True(form.Visible);
                string[] lines = File.ReadAllLines(log);
                Assert.Contains(lines, line => line.Contains("ismanual=true") && line.Contains("softname=" + SoftInfo.softname));

                // A name under .invalid never resolves, so the update host cannot be reached.
                Properties.Settings.Default.UpdateHost = "unreachable.invalid";
                string said = null;
                Ui.AnswerMessage(text => said = text);
                Ui.Click(form, "buttonUpdate");
                Assert.Equal(KeyLookup.Get(900), said);
            }
            finally
            {
                Properties.Settings.Default.Reload();
                Ui.Close(form);
                File.Delete(log);
                if (copied)
                    File.Delete(updater);
            }
        }

        [Fact]
        public void Registration_PostsOnceThenSaysRegistered()
        {
            var form = Ui.Open();
            try
            {
                Ui.Connect(form, Ui.CardPort);
                Assert.True(Ui.Until(() => Ui.Get<string>(form, "deviceCode") != ""));
                string said = null;
                Ui.AnswerMessage(text => said = text);
                Ui.Call(form, "ButtonRegister_Click", null, EventArgs.Empty);
                // On a timeout, the tip label's text is shown as the failure message.
                Assert.True(Ui.Until(() => said != null), Ui.Get<Label>(form, "labelTipsLog").Text);
                Assert.Equal(KeyLookup.Get(1302) + Ui.Get<string>(form, "registrationDate"), said);

                said = null;
                Ui.AnswerMessage(text => said = text);
                // A second register does not post again; it says the device is already registered.
                Ui.Call(form, "ButtonRegister_Click", null, EventArgs.Empty);
                Assert.True(Ui.Until(() => said != null));
                Assert.Equal(KeyLookup.Get(1358), said);
            }
            finally
            {
                Ui.Close(form);
            }
        }
    }
}
