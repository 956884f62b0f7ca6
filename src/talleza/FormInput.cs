/*
 * A fixed-size modal dialog that shows a prompt above a text box prefilled with the given value.
 * OK copies the text into the public value field, while Cancel or Escape leaves value as it was
 * passed in.
 */
using System;
using System.Windows.Forms;

namespace talleza
{
    // 单行输入框：确定时 value 为输入的内容
    public class FormInput : Form
    {
        public string value;
        private Label labelPrompt;
        private TextBox textBoxValue;
        private Button btnOk;
        private Button btnCancel;

        public FormInput(string title, string prompt, string value)
        {
            InitializeComponent();
            this.Text = title;
            this.labelPrompt.Text = prompt;
            this.textBoxValue.Text = value;
            this.value = value;
        }

        void btnOkClick(object sender, EventArgs e)
        {
            value = textBoxValue.Text;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.labelPrompt = new System.Windows.Forms.Label();
            this.textBoxValue = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.labelPrompt.AutoSize = true;
            this.labelPrompt.Location = new System.Drawing.Point(12, 12);
            this.textBoxValue.Location = new System.Drawing.Point(12, 36);
            this.textBoxValue.Size = new System.Drawing.Size(240, 21);
            this.btnOk.Location = new System.Drawing.Point(96, 68);
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.Text = "确定";
            this.btnOk.Click += new System.EventHandler(this.btnOkClick);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(177, 68);
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "取消";
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(265, 103);
            this.Controls.Add(this.labelPrompt);
            this.Controls.Add(this.textBoxValue);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormInput";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
