using System;
using System.Windows.Forms;

namespace LanlaZo
{
	/// <summary>
	/// Chooses a SEG-Y file, shows its file header facts and rewrites the navigation of every
	/// trace in place with SegYFileReader.
	/// </summary>
	public partial class MainForm : Form
	{
		public MainForm()
		{
			InitializeComponent();
		}

		private void browseButton_Click(object sender, EventArgs e)
		{
			if (openFileDialog.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
			fileTextBox.Text = openFileDialog.FileName;

			SegYFileReader reader = new SegYFileReader(fileTextBox.Text, fixKnudsenCheckBox.Checked, null, false);
			statusLabel.Text = String.Format("Byte order swapped: {0}; {1} bytes per sample; sample interval {2}; {3} samples per trace",
				reader.ByteOrderSwapped(), reader.GetBytesPerSample(), reader.GetSampleInterval(), reader.GetNumberSamples());
			reader.CloseFile();
			convertButton.Enabled = true;
		}

		private void convertButton_Click(object sender, EventArgs e)
		{
			SegYFileReader reader = new SegYFileReader(fileTextBox.Text, fixKnudsenCheckBox.Checked, null, true);
			// The reader has already said that the file is read only.
			if (reader.segyFileStream == null)
			{
				return;
			}

			int traces = 0;
			bool bContinue = true;
			while (bContinue && reader.segyFileStream.Position < reader.segyFileStream.Length)
			{
				bContinue = reader.ReWriteTraceHeader((int)zoneNumericUpDown.Value);
				if (bContinue)
				{
					traces++;
				}
			}
			reader.CloseFile();

			statusLabel.Text = traces + " trace headers rewritten" + (bContinue ? "." : "; stopped when the question was answered No.");
		}
	}
}
