using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using talleza;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace talleza.Tests
{
    // Drives FormMain as a user does: its controls and handlers, its message loop, its dialogs.
    static class Ui
    {
        public const string CardPort = "/dev/ttyUSB0";     // stubs/start-stubs.sh: default card (kind 100)
        public const string FlowPort = "/dev/ttyUSB1";     // kind 0, sequence 2
        public const string OverPort = "/dev/ttyUSB2";     // kind 10, over range

        public static FormMain Open()
        {
            // Reloading drops setting values changed by an earlier test.
            Properties.Settings.Default.Reload();
            var form = new FormMain();
            form.Show();
            // Lets the load handlers and the first timer ticks run before the test drives the
            // form.
            Pump(300);
            return form;
        }

        /// <summary>
        /// Answer timers still waiting are kept here, so Close can stop them before they fire into
        /// the next test.
        /// </summary>
        private static readonly System.Collections.Generic.List<System.Windows.Forms.Timer> answers = new System.Collections.Generic.List<System.Windows.Forms.Timer>();

        public static void Close(FormMain form)
        {
            answers.ForEach(timer => timer.Dispose());
            answers.Clear();
            // The port is closed before the form, so no reply from the stub device lands on a
            // disposed form.
            if (ModbusSerial.ModbusSerialService.IsPortOpen())
                ModbusSerial.ModbusSerialService.ClosePort();
            form.Close();
            form.Dispose();
            Pump(100);
        }

        public static void Pump(int milliseconds)
        {
            // Sleeping alone would stall WinForms timers and posted callbacks. DoEvents runs them
            // on this thread.
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// This returns false on timeout instead of throwing, so the caller chooses the assertion.
        /// The condition is checked before the first pump.
        /// </summary>
        public static bool Until(Func<bool> condition, int milliseconds = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return true;
        }

        public static T Get<T>(object target, string name)
        {
            // Get also finds static fields, while Set and Call look only at instance members.
            var field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            return (T)field.GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        public static void Call(object target, string name, params object[] args)
        {
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        public static string DeviceLog(string port)
        {
            string path = Path.Combine(Path.GetTempPath(), "talleza-device-" + Path.GetFileName(port) + ".log");
            // ReadWrite sharing lets the log be read while the stub device still holds it open for
            // writing.
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        public static int Count(string text, string part)
        {
            // This counts non-overlapping occurrences: Count("aaa", "aa") is 1.
            return text.Split(new[] { part }, StringSplitOptions.None).Length - 1;
        }

        public static void Click(FormMain form, string button)
        {
            Get<Button>(form, button).PerformClick();
        }

        public static void Connect(FormMain form, string port, string addr = "1")
        {
            var ports = Get<ComboBox>(form, "comboBoxPort");
            if (!ports.Items.Contains(port))
                ports.Items.Add(port);
            ports.SelectedItem = port;
            Get<ComboBox>(form, "comboBoxBaud").SelectedItem = "20";
            Get<TextBox>(form, "textBoxAddr").Text = addr;
            Click(form, "buttonConnect");
        }

        public static string MessageText(Form box)
        {
            return Get<string>(box, "msgbox_text");
        }

        // Answers a message box with its default button and keeps its text.
        public static void AnswerMessage(Action<string> text, DialogResult result = DialogResult.OK)
        {
            Answer(box => { text(MessageText(box)); box.DialogResult = result; });
        }

        // Answers a save dialog with the given path; then what follows it.
        public static void AnswerSave(string path, Action next = null)
        {
            Answer(dialog =>
            {
                // next runs while the save dialog is still open, so an answer it queues skips this
                // dialog and waits for the one the save brings up.
                next?.Invoke();
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)dialog.AcceptButton).PerformClick();
            });
        }

        // Answers the next modal dialog (a form that is not open now) from inside its own loop.
        public static void Answer(Action<Form> answer)
        {
            // Forms already open are never taken as the dialog to answer.
            var before = Application.OpenForms.Cast<Form>().ToList();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            answers.Add(timer);
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible && f.Modal);
                if (dialog == null)
                    return;
                // The timer is stopped before answering, because the answer may run a nested modal
                // loop in which this tick would fire again.
                timer.Stop();
                timer.Dispose();
                answer(dialog);
            };
            timer.Start();
        }
    }
}
