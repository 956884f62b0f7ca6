/*
 * Edits the recording settings held in DeviceSettings. The constructor loads the duration,
 * interval and encoding into the controls, and OK writes them back and closes with
 * DialogResult.OK. Cancel closes without touching DeviceSettings. Each numeric value passes
 * through Read, which clamps it into that control's range.
 */
using System;
using System.Windows.Forms;
using DeviceConfig;

namespace talleza
{
    // 记录设置：记录时长、间隔记录及其秒数、文件编码（GBK 或 UTF-8）
    public class FormSample : Form
    {
        private NumericUpDown numericHour;
        private NumericUpDown numericMinute;
        private NumericUpDown numericSecond;
        private CheckBox checkBoxSpan;
        private NumericUpDown numericSpanSecond;
        private RadioButton radioGbk;
        private RadioButton radioUtf8;
        private Button btnOk;
        private Button btnCancel;

        public FormSample()
        {
            InitializeComponent();
            // Assigning a value outside a control's Minimum..Maximum throws
            // ArgumentOutOfRangeException. Stored settings must therefore fit the ranges set in
            // InitializeComponent: hours 0–9999, minutes and seconds 0–59, and the span 0–86400.
            numericHour.Value = DeviceSettings.SampleHour;
            numericMinute.Value = DeviceSettings.SampleMinute;
            numericSecond.Value = DeviceSettings.SampleSecond;
            checkBoxSpan.Checked = DeviceSettings.SampleSpan;
            numericSpanSecond.Value = DeviceSettings.SampleSpanSecond;
            radioGbk.Checked = DeviceSettings.IsGbk;
            radioUtf8.Checked = !DeviceSettings.IsGbk;
        }

        void btnOkClick(object sender, EventArgs e)
        {
            DeviceSettings.SampleHour = Read(numericHour);
            DeviceSettings.SampleMinute = Read(numericMinute);
            DeviceSettings.SampleSecond = Read(numericSecond);
            DeviceSettings.SampleSpan = checkBoxSpan.Checked;
            DeviceSettings.SampleSpanSecond = Read(numericSpanSecond);
            DeviceSettings.IsGbk = radioGbk.Checked;
            DialogResult = DialogResult.OK;
        }

        // Mono does not commit typed text to Value: take the text when it is a number
        private static int Read(NumericUpDown numeric)
        {
            decimal value;
            if (!decimal.TryParse(numeric.Text, out value))
                value = numeric.Value;
            // Example: text "75" typed in the minute box (Maximum 59) parses to 75 and is clamped
            // to 59. Text "1.9" parses to 1.9, and the int cast truncates it to 1.
            return (int)Math.Max(numeric.Minimum, Math.Min(numeric.Maximum, value));
        }

        /// <summary>
        /// Puts the unit label just right of the 52-pixel box and adds both to the form. Minimum
        /// stays at its default of 0, so only the upper bound varies per control.
        /// </summary>
        private NumericUpDown AddNumeric(string text, int x, int y, int max)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new System.Drawing.Point(x + 56, y + 4);
            label.Text = text;
            NumericUpDown numeric = new NumericUpDown();
            numeric.Location = new System.Drawing.Point(x, y);
            numeric.Size = new System.Drawing.Size(52, 21);
            numeric.Maximum = max;
            this.Controls.Add(label);
            this.Controls.Add(numeric);
            return numeric;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            Label labelDuration = new Label();
            labelDuration.AutoSize = true;
            labelDuration.Location = new System.Drawing.Point(12, 16);
            labelDuration.Text = "记录时长";
            this.Controls.Add(labelDuration);
            this.numericHour = AddNumeric("时", 80, 12, 9999);
            this.numericMinute = AddNumeric("分", 160, 12, 59);
            this.numericSecond = AddNumeric("秒", 240, 12, 59);
            this.checkBoxSpan = new System.Windows.Forms.CheckBox();
            this.checkBoxSpan.AutoSize = true;
            this.checkBoxSpan.Location = new System.Drawing.Point(12, 48);
            this.checkBoxSpan.Text = "间隔记录";
            this.Controls.Add(this.checkBoxSpan);
            this.numericSpanSecond = AddNumeric("秒", 160, 46, 86400);
            this.radioGbk = new System.Windows.Forms.RadioButton();
            this.radioGbk.AutoSize = true;
            this.radioGbk.Location = new System.Drawing.Point(12, 80);
            this.radioGbk.Text = "GBK";
            this.radioUtf8 = new System.Windows.Forms.RadioButton();
            this.radioUtf8.AutoSize = true;
            this.radioUtf8.Location = new System.Drawing.Point(160, 80);
            this.radioUtf8.Text = "UTF-8";
            this.btnOk = new System.Windows.Forms.Button();
            this.btnOk.Location = new System.Drawing.Point(160, 112);
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.Text = "确定";
            this.btnOk.Click += new System.EventHandler(this.btnOkClick);
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(241, 112);
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "取消";
            this.Controls.Add(this.radioGbk);
            this.Controls.Add(this.radioUtf8);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(330, 147);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSample";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "记录设置";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
