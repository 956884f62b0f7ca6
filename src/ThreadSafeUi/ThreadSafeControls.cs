/*
 * Lets worker threads read and write WinForms controls. Each accessor checks InvokeRequired; off
 * the UI thread it runs the get or set through a synchronous Control.Invoke, and on the UI thread
 * it acts directly. All exceptions in these accessors are swallowed, so getters fall back to
 * defaults ("", -1 or false) and setters silently do nothing. The class also holds fixed-point
 * helpers that convert between decimal strings and integers scaled by a power of ten, an
 * installation id kept in application settings, a sleep wrapper and a check for a numeric prefix.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace ThreadSafeUi
{
    class ThreadSafeControls
    {
        public static void SetControlText(System.Windows.Forms.Control control, String text)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    // Invoke is synchronous, so the calling thread waits until the UI thread has
                    // run the setter.
                    control.Invoke(new System.Action<String>((x) => control.Text = x), text);
                }
                else
                {
                    control.Text = text;
                }
            }catch(Exception)
            {

            }   
        }

        public static String GetControlText(System.Windows.Forms.Control control)
        {
            // The lambda captures this local, so the value assigned on the UI thread is visible
            // here once Invoke returns. It stays "" if access throws.
            String value = "";

            try
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(new System.Action(() => value = control.Text));
                }
                else
                {
                    value = control.Text;
                }
            }
            catch (Exception)
            {

            }

            return value;
        }

        public static void SetForeColor(System.Windows.Forms.Control control, Color color)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(new System.Action<Color>((x) => control.ForeColor = x), color);
                }
                else
                {
                    control.ForeColor = color;
                }
            }
            catch (Exception)
            {

            }
        }

        public static void SetSelectedIndex(System.Windows.Forms.ComboBox control, int index)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(new System.Action<int>((x) => control.SelectedIndex = x), index);
                }
                else
                {
                    control.SelectedIndex = index;
                }
            }
            catch (Exception)
            {

            }
        }

        public static int GetSelectedIndex(System.Windows.Forms.ComboBox control)
        {
            // -1 is the ComboBox value for no selection, and it is also returned when the read
            // fails.
            int value = -1;

            try
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(new System.Action(() => value = control.SelectedIndex));
                }
                else
                {
                    value = control.SelectedIndex;
                }
            }
            catch (Exception)
            {

            }

            return value;
        }
 
        public static void SetSelectedItem(System.Windows.Forms.ComboBox control, string item)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(new System.Action<string>((x) => control.SelectedItem = x), item);
                }
                else
                {
                    control.SelectedItem = item;
                }
            }
            catch (Exception)
            {

            }
        }

        public static string GetSelectedItem(System.Windows.Forms.ComboBox control)
        {
            object value = "";

            try
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(new System.Action(() => value = control.SelectedItem));
                }
                else
                {
                    value = control.SelectedItem;
                }
            }
            catch (Exception)
            {

            }

            // A null selection or a failed read becomes "". Otherwise the item's ToString result
            // is returned.
            return value != null ? value.ToString() : "";
        }

        public static bool GetChecked(System.Windows.Forms.CheckBox control)
        {
            bool value = false;

            try
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(new System.Action(() => value = control.Checked));
                }
                else
                {
                    value = control.Checked;
                }
            }
            catch (Exception)
            {

            }

            return value;
        }


        public static void SetVisible(System.Windows.Forms.Control control, bool visible)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(new System.Action<bool>((x) => control.Visible = x), visible);
                }
                else
                {
                    control.Visible = visible;
                }
            }
            catch (Exception)
            {

            }
        }


        public static void SetEnabled(System.Windows.Forms.Control control, bool enabled)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(new System.Action<bool>((x) => control.Enabled = x), enabled);
                }
                else
                {
                    control.Enabled = enabled;
                }
            }
            catch (Exception)
            {

            }
        }

        public static void SetChecked(System.Windows.Forms.CheckBox control, bool state)
        {
            try
            {
                if (control.InvokeRequired)
                {
                    control.Invoke(new System.Action<bool>((x) => control.Checked = x), state);
                }
                else
                {
                    control.Checked = state;
                }
            }
            catch (Exception)
            {

            }
        }
       
        public static void ShowMessage(System.Windows.Forms.Form window, String text)
        {
            try
            {
                if (window.InvokeRequired)
                {
                    // The lambda ignores its argument and shows text from the closure. Passing
                    // window as owner makes the message box modal to that form.
                    window.Invoke(new System.Action<string>((x) => MessageBox.Show(window, text)), text);
                }
                else
                {
                    MessageBox.Show(window, text);
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Splits at the point and pads or truncates the fraction to exactly the given number of
        /// digits, without rounding. For example, ("12.3456", 2) gives "12.34", ("7", 3) gives
        /// "7.000" and ("5.9", 0) gives "5". If there is more than one point, only the part between
        /// the first two is kept as the fraction.
        /// </summary>
        public static String NormalizeDecimals(String value, int decimals)
        {
            String[] x = { String.Empty, String.Empty };

            if (value.Contains("."))
            {
                x[0] = value.Split('.')[0];
                x[1] = value.Split('.')[1];
            }
            else
            {
                x[0] = value;
                x[1] = "";
            }

            if (x[1].Length > decimals)
            {
                x[1] = x[1].Substring(0, decimals);
            }
            else if (x[1].Length < decimals)
            {
                int k = decimals - x[1].Length;

                for (int i = 0; i < k; i++)
                {
                    x[1] += "0";
                }
            }
            return x[0] + (decimals > 0 ? "." + x[1] : "");
        }
        public static int ParseFixedPoint(String value, int decimals)
        {
            // Removing the point leaves the value scaled by 10^decimals, so ("3.5", 2) becomes
            // "3.50" and then 350. Convert.ToInt32 throws on non-numeric or out-of-range text, and
            // this method does not catch it.
            return System.Convert.ToInt32(NormalizeDecimals(value, decimals).Replace(".", ""));
        }


        public static String FormatFixedPoint(long value, int decimals)
        {
            // Abs differs from the value only when it is negative, which is how the sign is
            // chosen. Math.Abs(long.MinValue) throws OverflowException.
            String negSign = Math.Abs(value) != value ? "-" : "";
            Int64 v = Math.Abs(value);

            if (decimals > 0)
            {
                // Splits the value into whole and fractional parts. With decimals 2, 12345 gives
                // 123 and 45, which prints as "123.45". D2 pads the fraction, so 1205 gives
                // "12.05" and -5 gives "-0.05".
                var i = v / (Int64)Math.Pow(10, decimals);
                var p = v % (Int64)Math.Pow(10, decimals);

                return negSign + i + "." + String.Format("{0:D" + decimals + "}", p);
            }
            else
            {
                // With no decimals, the raw value is printed with its own sign.
                return value.ToString();
            }
        }

        public static String GetInstallationId()
        {
            // The id is created once and saved to application settings, so later runs reuse the
            // same 32-hex-digit id. Removing the hyphens from the Guid gives that form.
            String uuid = talleza.Properties.Settings.Default.Uuid;

            if (String.IsNullOrEmpty(uuid))
            {
                uuid = System.Guid.NewGuid().ToString().Replace("-", "");
                talleza.Properties.Settings.Default.Uuid = uuid;
                talleza.Properties.Settings.Default.Save();
            }

            return uuid;
        }


        public static void SafeSleep(int t)
        {
            try
            {
                // Thread.Sleep throws for negative values other than -1 and when the thread is
                // interrupted. Both cases are logged here instead of propagating.
                Thread.Sleep(t);
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
            }
            
        }
        public static bool MatchesPattern(String value)
        {
            // The pattern is anchored only at the start. Any string that begins with an optional
            // minus and 1 to 20 digits or points passes, so "12abc" and "." match, while "abc" and
            // "" do not.
            return Regex.Matches(value, "^-?[0-9.]{1,20}").Count > 0;
        }
    }
}
