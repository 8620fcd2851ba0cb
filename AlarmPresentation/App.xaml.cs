using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using Alarm.Presentation.Properties;
using Microsoft.Win32;

namespace Alarm.Presentation
{
	/// <summary>
	/// Приложение "Будильник": значок в трее, запуск с аргументом -autostart и автозапуск при входе в систему
	/// </summary>
	public partial class App : System.Windows.Application
	{
		/// <summary>
		/// Значок в трее; создается вместе с приложением, до конструктора окна, которое задает его картинку
		/// </summary>
		public NotifyIcon notifyIcon = new NotifyIcon();

		/// <summary>
		/// Программа запущена при входе в систему с аргументом -autostart
		/// </summary>
		public bool AutoStart { get; set; }

		protected override void OnStartup(StartupEventArgs e)
		{
			AutoStart = e.Args.Contains("-autostart");
			notifyIcon.Text = "Alarm";
			notifyIcon.DoubleClick += (sender, args) => AlarmWindow.MainWindow.ShowWindow();
			// Closing the window only hides it, so the tray menu is the way out.
			notifyIcon.ContextMenu = new ContextMenu(new[] { new MenuItem("Выход", (sender, args) =>
			{
				AlarmWindow.MainWindow.SaveSettings();
				notifyIcon.Visible = false;
				Shutdown();
			}) });
			notifyIcon.Visible = true;
			Settings.Default.SettingsSaving += (sender, args) => UpdateStartUp();
			base.OnStartup(e);
		}

		/// <summary>
		/// Keeps the login start in the registry in step with Settings.StartUP.
		/// </summary>
		private static void UpdateStartUp()
		{
			using (RegistryKey run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
			{
				if (Settings.Default.StartUP)
					run.SetValue("Alarm", "\"" + Assembly.GetExecutingAssembly().Location + "\" -autostart");
				else
					run.DeleteValue("Alarm", false);
			}
		}
	}
}
