/*
 * Shows a topmost tool window that logs accepted values with a timestamp and a running row number.
 * Two parallel lists are kept in step with the list view rows. AddValue appends to all three, Save
 * writes the lists to a chosen text file and then clears them, and clear empties everything at
 * once. Closing the window only hides it, so the same instance keeps its data between showings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Text;
using SettingKeys;
using ThreadSafeUi;

namespace talleza
{
    public class FormSingle : Form
    {
        List<string> timeList = new List<string>();
        List<string> valueList = new List<string>();
        private IContainer components;
        private ListView listView;
        private Button btnClear;
        private Button btnSave;

        public FormSingle() {
            InitializeComponent();
            // This must follow InitializeComponent, which creates listView. It also replaces the
            // None header style set there with a visible, non-clickable header.
            setViewLayout();
        }

        void setViewLayout()
        {
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.Scrollable = true;
            listView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            listView.GridLines = true;

            listView.Columns.Add(KeyLookup.Get(4810), 55, HorizontalAlignment.Left);
            listView.Columns.Add(KeyLookup.Get(4818), 90, HorizontalAlignment.Left);
            listView.Columns.Add(KeyLookup.Get(4826), 90, HorizontalAlignment.Right);
        }

        void btnClearClick(object sender, EventArgs e)
        {
            clear();
        }

        /// <summary>
        /// Clears both lists and the rows together, so index i in timeList, valueList and the view
        /// keeps referring to the same entry.
        /// </summary>
        void clear() {
            timeList.Clear();
            valueList.Clear();
            listView.Items.Clear();
        }

        void btnSaveClick(object sender, EventArgs e)
        {
            Save();
        }

        void FormSingleFormClosing(object sender, FormClosingEventArgs e) {
            if (valueList.Count > 0)
            {

                if (MessageBox.Show(KeyLookup.Get(4834), KeyLookup.Get(4882), MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    clear();
                    Hide();
                }
            }
            else
            {
                Hide();
            }
            // Cancelled in every branch, so the form is never destroyed here. With pending values,
            // Yes clears and hides, while No leaves the window open with its data intact.
            e.Cancel = true;
        }

        public void AddValue(string value) {

            // Null, empty or non-matching values are dropped with no message.
            if (value != null && value.Length > 0 && ThreadSafeControls.MatchesPattern(value))
            {
                string time = DateTime.Now.ToString(KeyLookup.Get(4890));
                timeList.Add(time);
                valueList.Add(value);
                ListViewItem lvi = new ListViewItem();
                // The row number is the count after adding, so the first value is numbered 1 and
                // numbering restarts after clear.
                lvi.Text = valueList.Count.ToString();
                lvi.SubItems.Add(time);
                lvi.SubItems.Add(value);
                listView.Items.Add(lvi);
            }
        }

        /// <summary>
        /// With nothing logged, only a message is shown. After the dialog, writes a header line,
        /// then one line per value with its 1-based index and time. The data is cleared only when
        /// writing succeeds; any exception shows an error message and keeps the lists.
        /// </summary>
        public void Save() {
            if (valueList.Count > 0)
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = KeyLookup.Get(584);
                saveFileDialog.AddExtension = true;
                saveFileDialog.FileName = KeyLookup.Get(596) + DateTime.Now.ToString(KeyLookup.Get(612));

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        using (StreamWriter sw = new StreamWriter(saveFileDialog.FileName, false, Encoding.GetEncoding(KeyLookup.Get(1428))))
                        {
                            sw.WriteLine(KeyLookup.Get(4918));
                            for (int i = 0; i < valueList.Count; i++)
                            {
                                sw.WriteLine((i + 1).ToString() + KeyLookup.Get(4948) + timeList[i] + KeyLookup.Get(4958) + valueList[i] + KeyLookup.Get(4970));
                            }
                            sw.Flush();
                            clear();
                            MessageBox.Show(KeyLookup.Get(4976));
                        }
                    }
                    catch
                    {
                        MessageBox.Show(KeyLookup.Get(4988));
                    }
                }
            }
            else
            {
                MessageBox.Show(KeyLookup.Get(5000));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.listView = new System.Windows.Forms.ListView();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(12, 12);
            this.listView.Name = KeyLookup.Get(5014);
            this.listView.Size = new System.Drawing.Size(241, 328);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(97, 346);
            this.btnClear.Name = KeyLookup.Get(2852);
            this.btnClear.Size = new System.Drawing.Size(75, 23);
            this.btnClear.TabIndex = 1;
            this.btnClear.Text = KeyLookup.Get(5036);
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClearClick);
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(178, 346);
            this.btnSave.Name = KeyLookup.Get(5044);
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = KeyLookup.Get(5064);
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSaveClick);
            // 
            // FormSingle
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(265, 380);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.listView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = KeyLookup.Get(5072);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = KeyLookup.Get(5072);
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormSingleFormClosing);
            this.ResumeLayout(false);
        }
    }
}
