/*
 * Dialog that lets the user type or pick a date-time pattern, shows a live sample timestamp built
 * from it, and collects a description. Each edit of the pattern box reruns GenerateTimestamps,
 * which hands the text to a Timestamper, shows its output or an error marker, and enables OK only
 * for a usable sample. After the dialog returns OK, the caller reads Pattern and Description.
 * Enter accepts and Escape closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace Com.PeltaTia
{
	/// <summary>
	/// Allows users to create custom timestamp pattern.
	/// </summary>
	public class AddTimestampPatternForm : Form
	{
		private IContainer components;
		private TextBox txtTimestampPreview;
		private Panel plButtons;
		private Button btnCancel;
		private Button btnOK;
		private Label lblEditTimestampPattern;
		private Label lblTimestampPreview;
		private LinkLabel linkMSDN;
		private TextBox txtHowTo;
		private Label lblHowTo;
		private const string defaultPattern = "'Current date: 'dd.MM.yyyy'    ... timestamp created by ClipboardManager gadget.'";
		/// <summary>
		/// Shown in the preview when generation fails. GenerateTimestamps also compares the preview
		/// against it to decide whether OK is enabled.
		/// </summary>
		private const string invalidPattern = "Invalid pattern!";
		private Timestamper timestamper;
		private ComboBox comboEditTimestampPattern;
		private Label lblDescription;
		private TextBox txtDescription;

		/// <summary>
		/// Pattern used to create new timestamps.
		/// </summary>
		public string Pattern
		{
			get
			{
				return comboEditTimestampPattern.Text;
			}
		}

		/// <summary>
		/// Description of the timestamp pattern used in Create Timestamp menu.
		/// </summary>
		public string Description
		{
			get
			{
				// A blank description falls back to the raw pattern text, so leaving it empty with
				// pattern "dd.MM.yyyy" yields "dd.MM.yyyy".
				if (string.IsNullOrEmpty(txtDescription.Text))
				{
					return comboEditTimestampPattern.Text;
				}

				return txtDescription.Text;
			}
		}

		/// <summary>
		/// Initializes a new instance of the AddTimestampPatternForm class.
		/// </summary>
		public AddTimestampPatternForm()
		{
			this.InitializeComponent();
			this.timestamper = new Timestamper();
			this.comboEditTimestampPattern.Text = AddTimestampPatternForm.defaultPattern;
			// Fills the preview and sets OK's enabled state before the form is first shown.
			this.GenerateTimestamps();

			this.comboEditTimestampPattern.Focus();
			this.comboEditTimestampPattern.Select();
		}

		/// <summary>
		/// Generates timestamps based on the supplied pattern.
		/// </summary>
		private void GenerateTimestamps()
		{
			try
			{
				// An empty pattern gives an empty preview, which then disables OK below.
				if (string.IsNullOrEmpty(this.comboEditTimestampPattern.Text))
				{
					this.txtTimestampPreview.Text = string.Empty;
				}
				else
				{
					this.timestamper.TimeStampFormat = this.comboEditTimestampPattern.Text;
					this.txtTimestampPreview.Text = this.timestamper.TimeStamp;
				}
			}
			catch
			{
				this.txtTimestampPreview.Text = AddTimestampPatternForm.invalidPattern;
			}

			this.btnOK.Enabled = !string.IsNullOrEmpty(this.txtTimestampPreview.Text) && (this.txtTimestampPreview.Text != AddTimestampPatternForm.invalidPattern);
		}

		private void OK()
		{
			// Setting DialogResult on a modal form closes it and reports OK to the caller.
			this.DialogResult = DialogResult.OK;
		}

		private void btnOK_Click(object sender, EventArgs e)
        {
			this.OK();
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Return:
					// Enter accepts only when the current pattern produced a valid preview,
					// matching the OK button's state.
					if (this.btnOK.Enabled)
					{
						this.OK();
					}
					break;

				case Keys.Escape:
					this.Close();
					break;
			}

			// Base handling still runs, so default dialog key processing is kept.
			return base.ProcessDialogKey(keyData);
		}

		private void linkMSDN_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("http://msdn2.microsoft.com/en-us/library/8kb3ddd4(VS.71).aspx");
		}

		private void comboEditTimestampPattern_TextChanged(object sender, EventArgs e)
		{
			this.GenerateTimestamps();
		}

		#region " Windows Forms Designer generated code "

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(AddTimestampPatternForm));
            this.txtTimestampPreview = new TextBox();
            this.plButtons = new Panel();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            this.lblEditTimestampPattern = new Label();
            this.lblTimestampPreview = new Label();
            this.linkMSDN = new LinkLabel();
            this.txtHowTo = new TextBox();
            this.lblHowTo = new Label();
            this.comboEditTimestampPattern = new System.Windows.Forms.ComboBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.plButtons.SuspendLayout();
            this.SuspendLayout();
            //
            // txtTimestampPreview
            //
            this.txtTimestampPreview.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTimestampPreview.BackColor = System.Drawing.Color.Silver;
            this.txtTimestampPreview.Location = new System.Drawing.Point(15, 78);
            this.txtTimestampPreview.Name = "txtTimestampPreview";
            this.txtTimestampPreview.ReadOnly = true;
            this.txtTimestampPreview.Size = new System.Drawing.Size(436, 20);
            this.txtTimestampPreview.TabIndex = 3;
            //
            // plButtons
            //
            this.plButtons.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.plButtons.Controls.Add(this.btnCancel);
            this.plButtons.Controls.Add(this.btnOK);
            this.plButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.plButtons.Location = new System.Drawing.Point(0, 393);
            this.plButtons.Name = "plButtons";
            this.plButtons.Size = new System.Drawing.Size(464, 51);
            this.plButtons.TabIndex = 4;
            //
            // btnCancel
            //
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(376, 15);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            //
            // btnOK
            //
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(295, 15);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 24);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // lblEditTimestampPattern
            //
            this.lblEditTimestampPattern.AutoSize = true;
            this.lblEditTimestampPattern.Location = new System.Drawing.Point(12, 11);
            this.lblEditTimestampPattern.Name = "lblEditTimestampPattern";
            this.lblEditTimestampPattern.Size = new System.Drawing.Size(393, 13);
            this.lblEditTimestampPattern.TabIndex = 5;
            this.lblEditTimestampPattern.Text = "Edit the pattern directly or click the arrow to select one of the pre-defined patt" +
                "erns.";
            //
            // lblTimestampPreview
            //
            this.lblTimestampPreview.AutoSize = true;
            this.lblTimestampPreview.Location = new System.Drawing.Point(12, 60);
            this.lblTimestampPreview.Name = "lblTimestampPreview";
            this.lblTimestampPreview.Size = new System.Drawing.Size(181, 13);
            this.lblTimestampPreview.TabIndex = 6;
            this.lblTimestampPreview.Text = "Example of the generated timestamp:";
            //
            // linkMSDN
            //
            this.linkMSDN.AutoSize = true;
            this.linkMSDN.Location = new System.Drawing.Point(240, 377);
            this.linkMSDN.Name = "linkMSDN";
            this.linkMSDN.Size = new System.Drawing.Size(206, 13);
            this.linkMSDN.TabIndex = 7;
            this.linkMSDN.TabStop = true;
            this.linkMSDN.Text = "Learn more how to edit timestamp patterns";
            this.linkMSDN.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMSDN_LinkClicked);
            //
            // txtHowTo
            //
            this.txtHowTo.BackColor = System.Drawing.Color.Silver;
            this.txtHowTo.Location = new System.Drawing.Point(15, 199);
            this.txtHowTo.Multiline = true;
            this.txtHowTo.Name = "txtHowTo";
            this.txtHowTo.ReadOnly = true;
            this.txtHowTo.ScrollBars = ScrollBars.Vertical;
            this.txtHowTo.Size = new System.Drawing.Size(436, 163);
            this.txtHowTo.TabIndex = 8;
            this.txtHowTo.Text = resources.GetString("txtHowTo.Text");
            //
            // lblHowTo
            //
            this.lblHowTo.AutoSize = true;
            this.lblHowTo.Location = new System.Drawing.Point(12, 172);
            this.lblHowTo.Name = "lblHowTo";
            this.lblHowTo.Size = new System.Drawing.Size(213, 13);
            this.lblHowTo.TabIndex = 9;
            this.lblHowTo.Text = "How to define your own timestamp patterns:";
            //
            // comboEditTimestampPattern
            //
            this.comboEditTimestampPattern.FormattingEnabled = true;
            this.comboEditTimestampPattern.Items.AddRange(new object[] {
            "\'Current date: \'dd.MM.yyyy",
            "\'// My Name, \'dd.MM.yyyy HH:mm\' >>> \'",
            "dd.MM.yyyy HH:mm:ss",
            "yyyy.MM.dd hh:mm:ss tt",
            "MM/dd/yyyy",
            "yyMMdd\'_\'",
            "yyMMdd\'_\'HHmm\'_\'",
            "d",
            "D",
            "t",
            "T",
            "f",
            "F",
            "g",
            "G"});
            this.comboEditTimestampPattern.Location = new System.Drawing.Point(15, 28);
            this.comboEditTimestampPattern.Name = "comboEditTimestampPattern";
            this.comboEditTimestampPattern.Size = new System.Drawing.Size(436, 21);
            this.comboEditTimestampPattern.TabIndex = 10;
            this.comboEditTimestampPattern.TextChanged += new System.EventHandler(this.comboEditTimestampPattern_TextChanged);
            //
            // lblDescription
            //
            this.lblDescription.AutoSize = true;
            this.lblDescription.Location = new System.Drawing.Point(12, 115);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(336, 13);
            this.lblDescription.TabIndex = 12;
            this.lblDescription.Text = "Enter description of your pattern (something you can easily remember):";
            //
            // txtDescription
            //
            this.txtDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDescription.Location = new System.Drawing.Point(15, 132);
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.Size = new System.Drawing.Size(436, 20);
            this.txtDescription.TabIndex = 11;
            //
            // AddTimestampPatternForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(464, 444);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.comboEditTimestampPattern);
            this.Controls.Add(this.lblHowTo);
            this.Controls.Add(this.txtHowTo);
            this.Controls.Add(this.linkMSDN);
            this.Controls.Add(this.lblTimestampPreview);
            this.Controls.Add(this.lblEditTimestampPattern);
            this.Controls.Add(this.plButtons);
            this.Controls.Add(this.txtTimestampPreview);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(480, 480);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(480, 480);
            this.Name = "AddTimestampPatternForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Create timestamp pattern";
            this.TopMost = true;
            this.plButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		#endregion
	}
}
