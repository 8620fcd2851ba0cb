/*
 * Runs the alarm clock's main window: a dial whose hand sets the alarm time, a volume slider, a
 * sound label, and a link to a message fetched from a web service. The constructor attaches
 * handlers to the AlarmWorker, loads the saved settings and starts the first message check. When
 * the alarm starts, the window shows itself, fades the sound in and asks for a message, and snooze
 * and tune-off requests go back to the worker. Settings.Default holds everything that outlives a
 * run, and OnClosing hides the window instead of closing it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alarm.Core;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System;
using System.IO;
using Alarm.Presentation.AlarmServer;
using Alarm.Presentation.Properties;
using System.Diagnostics;
using Alarm.Presentation.Localization;
using System.Drawing;


namespace Alarm.Presentation
{
	/// <summary>
	/// Логически Wpf-окно "Будильник". Часть этого класса принадлежит автоматически генерируемому partial-классу и в нем можно только объявлять переменные на элементы в AlarmWindow.xaml
	/// </summary>
	public partial class AlarmWindow : Window
	{
		/// <summary>
		/// Это поле содержит ссылку на текущее окно
		/// </summary>
		public static AlarmWindow MainWindow;
        /// <summary>
        /// Этот объект полезен для проверки сообщений от сервера
        /// </summary>
        internal BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Папка программы
        /// </summary>
        private readonly string programDir;
        /// <summary>
        /// Анимирует громкость при начале проигрывания
        /// </summary>
        DoubleAnimation animation;
		/// <summary>
		/// Рабочий объект будильника
		/// </summary>
        protected AlarmWorker alarm = new AlarmWorker();
        /// <summary>
        /// Хранит имя файла, считанное из настроек. Файл помещается в директорию <see cref="LocalDirectory"/>
        /// </summary>
        public string SoundFileName = string.Empty;
        /// <summary>
        /// Хранит ссылку на медиа для проигрывания
        /// </summary>
        public Uri FilePath;
        /// <summary>
        /// Хранит указатель на объект обновляемой DependencyProperty, позволяющей обновлять лейбл автоматически
        /// </summary>
        public DependencyProperty SoundNameProperty = DependencyProperty.Register("SoundName", typeof(string), typeof(AlarmWindow), new PropertyMetadata(WordDictionary.Current["PointToSound"]));

        /// <summary>
        /// Инициализация окна с помощью автоматически сгенерированного partial-класса
        /// </summary>
		public AlarmWindow()
		{
			InitializeComponent();
            // After load, an autostart run goes straight to the tray and clears the flag. A
            // negative UserId means the user is not registered yet, so the user is offered
            // registration. The id that Register returns is saved, and any failure shows only
            // CannotConnect.
            Loaded += (sender,args) => { if (((App)Application.Current).AutoStart) { HideWindow(); ((App)Application.Current).AutoStart = false; } LoadSettings(); if (Settings.Default.UserId<0) { 
                    if (MessageBox.Show(this, WordDictionary.Current["NeedRegistration"], WordDictionary.Current["Registration"], MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK) {
                        try
                        {
                            AlarmService service = new AlarmService();
                            // The saved id is the argument that CheckMessage later passes to the
                            // background worker.
                            Settings.Default.UserId = service.Register();
                            Settings.Default.Save();
                            MessageBox.Show(this, WordDictionary.Current["SuccedRegistration"]);
                        }
                        catch(Exception) { MessageBox.Show(WordDictionary.Current["CannotConnect"]); }
                    } } UpdateMessageView(); };
            // Only the "IsOn" property of the worker is handled, and it redraws the label.
            alarm.PropertyChanged += new PropertyChangedEventHandler(AlarmProperty_Changed);
            // The argument of StartPlaying is in seconds, so the ringing alarm fades in over 150
            // s, which is 150000 ms in StartPlaying.
            alarm.AlarmStarted += (sender, args) => { ShowWindow(); StartPlaying(150);CalculateLabelText();CheckMessage(); };      //Подключили событие старата
            alarm.AlarmStopped += (sender, args) => { StopPlaying(); CalculateLabelText(); };     //Подключили событие отключения

            // This runs before LoadSettings, while SoundFileName is still empty. LoadSettings does
            // not redraw the label, so the label keeps this text until some later call recomputes
            // it.
            CalculateLabelText();
            // The program's folder is taken here for the tray icon, whatever the working directory;
            // the sound file itself lives under LocalApplicationData instead.
            programDir = AppDomain.CurrentDomain.BaseDirectory;       //Получили местонахождение
#pragma warning disable CS0162 // Обнаружен недостижимый код
#pragma warning disable CS0618 // Тип или член устарел
            ((App)Application.Current).notifyIcon.Icon = new Icon(Path.Combine(programDir, "Icon.ico"));
#pragma warning restore CS0618 // Тип или член устарел
#pragma warning restore CS0162 // Обнаружен недостижимый код
            // The static reference lets other code reach this window without holding an instance.
            MainWindow = this;      //Тут тоже ссылаемся.
            LoadSettings();
            worker.WorkerReportsProgress = false;
            worker.WorkerSupportsCancellation = false;
            // Both worker handlers must be attached before CheckMessage starts the worker at the
            // end of the constructor.
            worker.DoWork += new DoWorkEventHandler(Worker_CheckMessages);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_Completed);
            CheckMessage();
            UpdateMessageView();        // и отображели что в них.
		}

        /// <summary>
        /// Runs when a message check ends. A failed check, reported as cancelled, clears the stored
        /// message, and a non-empty reply is stored as new. An empty reply keeps the previous
        /// message unchanged.
        /// </summary>
        private void Worker_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // Cancelled is tested first, because reading Result on a cancelled run throws.
            if (e.Cancelled)
            {
                Settings.Default.LastMessage = string.Empty;
                Settings.Default.Save();
            }
            else
            {
                string result = (string)e.Result;
                if (!string.IsNullOrEmpty(result))
                {
                    Settings.Default.IsLastMessageNew = true;
                    Settings.Default.LastMessage = result;
                    Settings.Default.Save();
                }
            }
            UpdateMessageView();
        }

        /// <summary>
        /// Runs on a background thread with the user id as its argument. Any service error sets
        /// Cancel, so Worker_Completed clears the stored message.
        /// </summary>
        private void Worker_CheckMessages(object sender, DoWorkEventArgs e)
        {
            int user = (int)e.Argument;
            try
            {
                AlarmService service = new AlarmService();
                e.Result = service.GetMessage(user, "RU-RU");
            }
            catch(Exception)
            {
                e.Result = string.Empty;
                e.Cancel = true;
            }
        }

        private void LoadSettings()
        {
            SoundFileName = Settings.Default.FileName;
            alarm.AlarmTime = new Time(Settings.Default.AlarmHour,Settings.Default.AlarmMinute);
            // Twelve o'clock points up at -90 degrees, with 30 degrees an hour and half a degree a
            // minute. For example, 4:30 gives 4*30 + 15 - 90 = 45 degrees.
            alarmHandRotation.Angle = alarm.AlarmTime.Hour * 30 + alarm.AlarmTime.Minute / 2d - 90;
            vol.Value = Settings.Default.Volume;
            AnimateAuto();
        }
        /// <summary>
        /// Обновляет стиль ссылки на сообщение
        /// </summary>
        public void UpdateMessageView()
        {
            // The style encodes three states: no message, an unread message (IsLastMessageNew), or
            // a message that has already been read.
            if (string.IsNullOrEmpty(Settings.Default.LastMessage))
            {
                MesLink.Style = (Style)FindResource("NotActiveMessage");
            }
            else
            {
                if (Settings.Default.IsLastMessageNew)
                {
                    MesLink.Style = (Style)FindResource("ActiveMessage");
                }
                else
                {
                    MesLink.Style = (Style)FindResource("HasMessage");
                }
            }
        }

        public void CheckMessage()
        {
            // A check already in progress is not doubled, because RunWorkerAsync throws while the
            // worker is busy.
            if (worker.IsBusy)
                return;
            worker.RunWorkerAsync(Settings.Default.UserId);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            SaveSettings();
            // Closing is always cancelled and the window goes to the tray, so the close button
            // never ends the program.
            e.Cancel = true;
            HideWindow();
        }

        internal void SaveSettings()
        {
            // Only the display name is saved. The sound itself was already copied to LocalPath.
            Settings.Default.FileName = SoundFileName;
            Settings.Default.AlarmHour = Alarm.AlarmTime.Hour;
            Settings.Default.AlarmMinute = Alarm.AlarmTime.Minute;
            Settings.Default.Volume = vol.Value;
            Settings.Default.Save();
        }
        /// <summary>
        /// Скрытие окна в трей.
        /// </summary>
        internal void HideWindow()
        {
            // Removing the taskbar entry before hiding leaves the tray icon as the only way back.
            ShowInTaskbar = false;
            this.Hide();
        }
        /// <summary>
        /// Показывает окно и обновляет его состояние.
        /// </summary>
        internal void ShowWindow()
        {
            ShowInTaskbar = true;
            ShowActivated = true;
            this.BringIntoView();
            this.Show();
            // The label and the message are refreshed each time the window reappears from the
            // tray.
            CalculateLabelText();
            CheckMessage();
        }
        /// <summary>
        /// Обработчик изменения свойств будильника
        /// </summary>
        private void AlarmProperty_Changed(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsOn": CalculateLabelText(); break;
            }
        }
        /// <summary>
        /// Получить папку для локального размещения файлов
        /// </summary>
        static string LocalDirectory => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Объединить имя файла со служебной папкой
        /// </summary>
        string LocalPath => Path.Combine(LocalDirectory, "AlarmSound.mp3");
        /// <summary>
        /// Начинает проигрывание с плавным нарастанием громкости.
        /// </summary>
        /// <param name="FadeInTime">Время нарастания громкости в секундах</param>
        private void StartPlaying(float FadeInTime)
        {
            // Playback starts silent and unmuted, because StopPlaying left the element muted.
            media.Volume = 0d;
            media.IsMuted = false;
            // A FilePath that has been set takes priority. Otherwise the copy under
            // LocalApplicationData plays.
            if (FilePath != null)
                media.Source = FilePath;
            else
                media.Source = new Uri(LocalPath, UriKind.Absolute);
            media.Play();
            // Seconds become milliseconds here, so 0.1 becomes 100 ms and 150 becomes 150000 ms.
            animation = new DoubleAnimation(0, vol.Value, new Duration(TimeSpan.FromMilliseconds((int)(FadeInTime * 1000))));
            // With FillBehavior.Stop, the volume falls back to its base value of 0 when the
            // animation ends, so the Completed handler writes the slider value in explicitly.
            animation.FillBehavior = FillBehavior.Stop;
            animation.Completed += (sender, args) => { media.Volume = vol.Value; };
            media.BeginAnimation(MediaElement.VolumeProperty, animation);
        }
        /// <summary>
        /// Останавливает проигрывание
        /// </summary>
        private void StopPlaying()
        {
            media.Stop();
            // Close releases the media file, so Label_Clicked can overwrite LocalPath with a new
            // sound.
            media.Close();
            media.IsMuted = true;
        }
        /// <summary>
        /// Вычисляет текст лейбла по состоянию будильника.
        /// </summary>
        public void CalculateLabelText()
        {
            Storyboard highlight = (Storyboard)Resources["Highlight"];
            // Any running highlight is removed first so it only runs again when the state is
            // Alarming.
            highlight.Remove();
            // The checks run in order of precedence: off, then on with or without a chosen sound,
            // and finally Alarming overrides both with the turn-off prompt and the highlight.
            if (!alarm.IsOn)
            {
                SoundName = WordDictionary.Current["AlarmTunedOff"];
            }
            else
            {

                if (string.IsNullOrEmpty(SoundFileName))
                    SoundName = WordDictionary.Current["PointToSound"];
                else
                    SoundName = SoundFileName;
            }
            if (alarm.State == AlarmState.Alarming)
            {
                SoundName = WordDictionary.Current["Turnoff"];
                highlight.Begin();
            }
        }

        private void Label_Clicked(object sender, MouseButtonEventArgs e)
        {
            if (!alarm.IsOn)
            {
                // With the alarm off, a click only sets the volume slider to its midpoint, 0.5.
                vol.Value = 0.5;
            }
            else
            {
                if (alarm.State != AlarmState.Alarming)
                {
                    // Choosing a sound is allowed only while the alarm is on but not ringing. A
                    // click during ringing tunes the alarm off instead.
                    Microsoft.Win32.OpenFileDialog fileDialog = new Microsoft.Win32.OpenFileDialog();
                    fileDialog.Filter = "mp3|*.mp3|wav|*.wav|wma|*.wma";
                    if (fileDialog.ShowDialog(this).Value)
                    {
                        FileInfo fi = new FileInfo(fileDialog.FileName);
                        try
                        {
                            // The comparison ignores case, so choosing the copy already at
                            // LocalPath skips copying a file onto itself.
                            if (fi.FullName.ToUpper() != LocalPath.ToUpper())
                            {
                                // The copy always overwrites LocalPath, so only one sound is kept,
                                // under a fixed name, whatever its original extension.
                                fi.CopyTo(LocalPath, true);
                            }
                            // The original name is shown on the label, but playback still uses
                            // LocalPath.
                            SoundFileName = fi.Name;
                            CalculateLabelText();
                        }
                        catch (Exception)
                        {
                            MessageBox.Show(this, WordDictionary.Current["CantCopyFile"], WordDictionary.Current["Error"], MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    }
                }
                else
                {
                    // The label is redrawn below, after the state has changed.
                    alarm.TuneOff();
                }
            }
            if (alarm.State == AlarmState.Alarming)
                SoundName = WordDictionary.Current["Turnoff"];
            CalculateLabelText();
        }

        private void left_Mouse(object sender, MouseButtonEventArgs e)
        {
            if (alarm.State == AlarmState.Alarming)
            {
                // A left press during ringing snoozes the alarm. The press then still drags the
                // window.
                alarm.AddFiveMinutes();
                SoundName = WordDictionary.Current["AddFiveMinute"];
            }
            try
            {
                // DragMove throws when the left button is not down, and that error is ignored
                // here.
                DragMove();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Этот объект можно использовать в xaml'ях
        /// </summary>
        public AlarmWorker Alarm
        {
            get
            {
                return alarm;
            }

            set
            {
                alarm = value;
            }
        }
        /// <summary>
        /// Текст лейбла, хранится в <see cref="SoundNameProperty"/>
        /// </summary>
        public string SoundName
        {
            get => (string)GetValue(SoundNameProperty);
            set => SetValue(SoundNameProperty, value);
        }

        public static DependencyProperty MousePressedProperty = DependencyProperty.Register("MousePressed", typeof(bool), typeof(AlarmWindow), new PropertyMetadata(false));

        private void mouse_clicked_On_Alarm(object sender, MouseButtonEventArgs e)
        {
            e.Handled=true;
            // The press is marked handled so that handlers further along the route skip it. The
            // flag limits dragging of the hand to presses that started on it.
            SetValue(MousePressedProperty, true);
        }

        private void Mouse_move(object sender, MouseEventArgs e)
        {
            // Dragging the hand needs both the left button held and a press that started on the
            // hand.
            if(e.LeftButton == MouseButtonState.Pressed && (bool)GetValue(MousePressedProperty))
            {
                System.Windows.Point center = new System.Windows.Point(root.Width / 2, root.Height / 2);
                System.Windows.Point pos = e.GetPosition(root);
                Vector clickPos = pos - center;
                // Atan alone covers only -90..90 degrees, so points left of the centre add 180
                // degrees. This gives a range of -90..270.
                double angle = Math.Atan(clickPos.Y / clickPos.X) * 180 / Math.PI;
                if (clickPos.X >= 0)
                    alarmHandRotation.Angle = angle;
                else
                    alarmHandRotation.Angle = angle + 180;
                // Twelve o'clock is at the top (Angle -90): 30 degrees an hour, half a degree a
                // minute. A press exactly at the centre has no angle.
                if (!double.IsNaN(alarmHandRotation.Angle))
                {
                    // Adding 90 gives a in the range 0..360. For example, Angle 45 gives a = 135,
                    // which is hour 4 (135/30) and minute 30 ((135%30)*2). Hours fall in 0..11.
                    double a = (alarmHandRotation.Angle + 90) % 360;
                    alarm.SetAlarm((ushort)(a / 30), (ushort)(a % 30 * 2));
                }
            }
        }

        private void Mouse_Released(object sender, MouseButtonEventArgs e)
        {
            SetValue(MousePressedProperty, false);
        }

        private void Volume_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the slider previews the sound with a 100 ms fade. During ringing, this is
            // skipped so the alarm sound isn't restarted.
            if (alarm.State != AlarmState.Alarming)
                StartPlaying(0.1f);
        }

        private void Volume_MouseUP(object sender, MouseButtonEventArgs e)
        {
            // Releasing the slider stops the preview, but never the ringing alarm.
            if (alarm.State != AlarmState.Alarming)
                StopPlaying();
        }

        private void Volume_Changed(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The volume follows the slider live, including during a preview or while ringing.
            media.Volume = vol.Value;
        }

        private void Key_Down(object sender, KeyEventArgs e)
        {
            if (alarm.State==AlarmState.Alarming)
            {
                // Any key snoozes during ringing. Handled stops the key from going further.
                alarm.AddFiveMinutes();
                e.Handled = true;
            }
        }

        private void Hide_Clicked(object sender, MouseButtonEventArgs e)
        {
            HideWindow();
        }

        private void NightMode_Clicked(object sender, MouseButtonEventArgs e)
        {
            NightMode(); 
        }

        internal void NightMode()
        {
            // A new NightMode window opens on every call.
            new NightMode().Show();
            SoundName = WordDictionary.Current["NightMode"];
        }

        private void Auto_Clicked(object sender, MouseButtonEventArgs e)
        {
            // The value is toggled and then saved at once through SaveSettings, which also stores
            // the current alarm time and volume.
            Settings.Default.StartUP = !Settings.Default.StartUP;
            SaveSettings();
            AnimateAuto();
        }

        private void AnimateAuto()
        {
            Storyboard highlight = (Storyboard)Resources["AutoLight"];
            highlight.Remove();
            // The AutoLight highlight runs only while autostart is enabled.
            if (Settings.Default.StartUP)
            {
                highlight.Begin();
            }
        }

        private void Message_Clicked(object sender, MouseButtonEventArgs e)
        {
            string message = Settings.Default.LastMessage;
            if(string.IsNullOrEmpty(message))
            {
                MessageBox.Show(WordDictionary.Current["inaccessibly"]);
            }
            else
            {
                try
                {
                    // A message starting with "MSG", in any case, is shown as text without the
                    // prefix, so "msgHello" shows "Hello". A message shorter than three characters
                    // throws here and ends in CantExecute.
                    if(message.Substring(0,3).ToUpper()== "MSG")
                    {
                        MessageBox.Show(this, message.Substring(3));
                    }
                    else
                    {
                        Uri link;
                        // Any other message must be an absolute http or https URL. Otherwise it is
                        // refused and stays marked as new.
                        if (!Uri.TryCreate(message, UriKind.Absolute, out link) || (link.Scheme != Uri.UriSchemeHttp && link.Scheme != Uri.UriSchemeHttps))
                        {
                            MessageBox.Show(WordDictionary.Current["CantExecute"]);
                            return;
                        }
                        // The link is opened through the shell, which passes it to the default
                        // handler for http/https links.
                        ProcessStartInfo psi = new ProcessStartInfo(link.AbsoluteUri);
                        psi.UseShellExecute = true;
                        Process.Start(psi);
                    }
                    // The message is marked read only after it has been shown or opened
                    // successfully.
                    Settings.Default.IsLastMessageNew = false;
                    Settings.Default.Save();
                    UpdateMessageView();
                }
                catch(Exception)
                {
                    MessageBox.Show(WordDictionary.Current["CantExecute"]);
                }
            }
        }

        private void Playing_Ended(object sender, RoutedEventArgs e)
        {
            if(alarm.State == AlarmState.Alarming)
            {
                // If the sound ends while still ringing, the alarm is moved to now plus five
                // minutes, so it rings again then.
                alarm.AlarmTime = new Time(DateTime.Now);
                 alarm.AddFiveMinutes();
                 SoundName = WordDictionary.Current["AddFiveMinute"];
            }
        }
    }
}
