using System.Windows;
using System.Windows.Input;

namespace Alarm.Presentation
{
	/// <summary>
	/// Ночной режим: текущее время крупными тусклыми цифрами на весь экран
	/// </summary>
	public partial class NightMode : Window
	{
		public NightMode()
		{
			InitializeComponent();
		}

		/// <summary>
		/// A click or a key closes the night mode.
		/// </summary>
		private void Close_Input(object sender, InputEventArgs e)
		{
			Close();
		}
	}
}
