namespace LanlaZo
{
	partial class MainForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.fileLabel = new System.Windows.Forms.Label();
			this.fileTextBox = new System.Windows.Forms.TextBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.zoneLabel = new System.Windows.Forms.Label();
			this.zoneNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.fixKnudsenCheckBox = new System.Windows.Forms.CheckBox();
			this.convertButton = new System.Windows.Forms.Button();
			this.statusLabel = new System.Windows.Forms.Label();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.zoneNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// fileLabel
			// 
			this.fileLabel.AutoSize = true;
			this.fileLabel.Location = new System.Drawing.Point(12, 15);
			this.fileLabel.Name = "fileLabel";
			this.fileLabel.Size = new System.Drawing.Size(63, 13);
			this.fileLabel.Text = "SEG-Y file:";
			// 
			// fileTextBox
			// 
			this.fileTextBox.Location = new System.Drawing.Point(160, 12);
			this.fileTextBox.Name = "fileTextBox";
			this.fileTextBox.ReadOnly = true;
			this.fileTextBox.Size = new System.Drawing.Size(330, 20);
			this.fileTextBox.TabIndex = 0;
			// 
			// browseButton
			// 
			this.browseButton.Location = new System.Drawing.Point(496, 10);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(75, 23);
			this.browseButton.TabIndex = 1;
			this.browseButton.Text = "Browse...";
			this.browseButton.UseVisualStyleBackColor = true;
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// zoneLabel
			// 
			this.zoneLabel.AutoSize = true;
			this.zoneLabel.Location = new System.Drawing.Point(12, 45);
			this.zoneLabel.Name = "zoneLabel";
			this.zoneLabel.Size = new System.Drawing.Size(142, 13);
			this.zoneLabel.Text = "UTM zone (0 = automatic):";
			// 
			// zoneNumericUpDown
			// 
			this.zoneNumericUpDown.Location = new System.Drawing.Point(160, 43);
			this.zoneNumericUpDown.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
			this.zoneNumericUpDown.Name = "zoneNumericUpDown";
			this.zoneNumericUpDown.Size = new System.Drawing.Size(60, 20);
			this.zoneNumericUpDown.TabIndex = 2;
			// 
			// fixKnudsenCheckBox
			// 
			this.fixKnudsenCheckBox.AutoSize = true;
			this.fixKnudsenCheckBox.Location = new System.Drawing.Point(15, 75);
			this.fixKnudsenCheckBox.Name = "fixKnudsenCheckBox";
			this.fixKnudsenCheckBox.Size = new System.Drawing.Size(260, 17);
			this.fixKnudsenCheckBox.TabIndex = 3;
			this.fixKnudsenCheckBox.Text = "Convert arc-second navigation without asking";
			this.fixKnudsenCheckBox.UseVisualStyleBackColor = true;
			// 
			// convertButton
			// 
			this.convertButton.Enabled = false;
			this.convertButton.Location = new System.Drawing.Point(496, 71);
			this.convertButton.Name = "convertButton";
			this.convertButton.Size = new System.Drawing.Size(75, 23);
			this.convertButton.TabIndex = 4;
			this.convertButton.Text = "Convert";
			this.convertButton.UseVisualStyleBackColor = true;
			this.convertButton.Click += new System.EventHandler(this.convertButton_Click);
			// 
			// statusLabel
			// 
			this.statusLabel.AutoSize = true;
			this.statusLabel.Location = new System.Drawing.Point(12, 110);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(0, 13);
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "SEG-Y files (*.sgy;*.segy)|*.sgy;*.segy|All files (*.*)|*.*";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(584, 141);
			this.Controls.Add(this.statusLabel);
			this.Controls.Add(this.convertButton);
			this.Controls.Add(this.fixKnudsenCheckBox);
			this.Controls.Add(this.zoneNumericUpDown);
			this.Controls.Add(this.zoneLabel);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.fileTextBox);
			this.Controls.Add(this.fileLabel);
			this.Name = "MainForm";
			this.Text = "LanlaZo";
			((System.ComponentModel.ISupportInitialize)(this.zoneNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Label fileLabel;
		private System.Windows.Forms.TextBox fileTextBox;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.Label zoneLabel;
		private System.Windows.Forms.NumericUpDown zoneNumericUpDown;
		private System.Windows.Forms.CheckBox fixKnudsenCheckBox;
		private System.Windows.Forms.Button convertButton;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
	}
}
