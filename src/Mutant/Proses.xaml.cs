/*
 * Mirrors one process step's 16 input and 32 output check boxes into the nilai_input and
 * nilai_output arrays, one slot per box. Clicks reach the arrays through the checked and unchecked
 * handlers. The set_nilai_ methods write an array slot and then its box. Delay, relasi and
 * detector settings are read from and written to their controls directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace Mutant
{
	public partial class Proses : UserControl
	{
		public int delay;
		public bool relasi_input;
		public bool detector_or_supervisory;
		public int urutan;
		public bool[] nilai_input = new bool[16];
		public bool[] nilai_output = new bool[32];

		public Proses()
		{
			InitializeComponent();
		}

		// The check box Tag holds its 1-based channel number.
		private static void set_nilai_by_tag(bool[] nilai, object sender, bool val)
		{
			CheckBox kotak = sender as CheckBox;
			if (kotak == null)
				return;
			// Tag "3" matches i = 2, so nilai[2] is set; a tag matching no channel leaves the
			// array unchanged.
			string tag = kotak.Tag.ToString();
			for (int i = 0; i < nilai.Length; i++)
			{
				if (tag == (i + 1).ToString())
				{
					nilai[i] = val;
					return;
				}
			}
		}

		private void CheckBox_Input_Checked(object sender, RoutedEventArgs e)
		{
			set_nilai_by_tag(nilai_input, sender, true);
		}

		private void CheckBox_Input_Unchecked(object sender, RoutedEventArgs e)
		{
			set_nilai_by_tag(nilai_input, sender, false);
		}

		private void CheckBox_Output_Checked(object sender, RoutedEventArgs e)
		{
			set_nilai_by_tag(nilai_output, sender, true);
		}

		private void CheckBox_Output_Unchecked(object sender, RoutedEventArgs e)
		{
			set_nilai_by_tag(nilai_output, sender, false);
		}

		public void set_nilai_output(int posisi, bool val)
		{
			// posisi is zero-based: 0 updates nilai_output[0] and cko1, and values outside 0 to 31
			// throw IndexOutOfRangeException.
			nilai_output[posisi] = val;
			CheckBox[] kotak =
			{
				cko1, cko2, cko3, cko4, cko5, cko6, cko7, cko8,
				cko9, cko10, cko11, cko12, cko13, cko14, cko15, cko16,
				cko17, cko18, cko19, cko20, cko21, cko22, cko23, cko24,
				cko25, cko26, cko27, cko28, cko29, cko30, cko31, cko32
			};
			kotak[posisi].IsChecked = val;
		}

		public void set_nilai_input(int posisi, bool val)
		{
			// Uses the same zero-based mapping, so 0 maps to cki1 and the valid range is 0 to 15.
			nilai_input[posisi] = val;
			CheckBox[] kotak =
			{
				cki1, cki2, cki3, cki4, cki5, cki6, cki7, cki8,
				cki9, cki10, cki11, cki12, cki13, cki14, cki15, cki16
			};
			kotak[posisi].IsChecked = val;
		}

		public void set_urutan(int nomor)
		{
			urutan = nomor;
			txt_urutan.Text = nomor.ToString();
		}

		public int get_delay()
		{
			int nilai;
			// Text that fails to parse, such as empty or "abc", leaves nilai at 0, so the delay
			// reads as 0.
			int.TryParse(txt_delay.Text, out nilai);
			return nilai;
		}

		public void set_delay(int nilai)
		{
			txt_delay.Text = nilai.ToString();
		}

		public bool get_detector_or_supervisory()
		{
			// Value throws InvalidOperationException when IsChecked is null, so the toggle must
			// not be in the indeterminate state.
			return tbtn_object_input.IsChecked.Value;
		}

		public void set_detector_or_supervisory(bool nilai)
		{
			tbtn_object_input.IsChecked = nilai;
		}

		public bool get_relasi()
		{
			return tbtn_relasi_input.IsChecked.Value;
		}

		public void set_relasi(bool nilai)
		{
			tbtn_relasi_input.IsChecked = nilai;
		}
	}
}
