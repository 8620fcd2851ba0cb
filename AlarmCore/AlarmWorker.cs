/*
 * Runs a background loop that wakes once a second and reports progress, and each report notifies
 * CurrentTime listeners and checks whether the alarm should start. State moves between OnlyClock,
 * Waiting and Alarming through IsOn, the per-tick check and StopAlarming. Each change of State,
 * AlarmTime and IsOn is announced through PropertyChanged. The loop starts in the constructor and
 * runs until Dispose or the finalizer asks it to cancel.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Alarm.Core
{
    public class AlarmWorker : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Started in the constructor and stopped only by a cancellation request from Close.
        /// </summary>
        BackgroundWorker worker = new BackgroundWorker();
        AlarmState state;
        bool isOn;
        Time alarmTime = new Time(0, 0);

        public AlarmWorker()
        {
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;

            worker.RunWorkerCompleted += delegate { };

            worker.ProgressChanged += worker_Ticked;

            // Runs on a thread-pool thread: it sleeps one second, then reports progress so
            // worker_Ticked runs through the synchronization context that was current at
            // RunWorkerAsync, and it exits on the first check after CancelAsync.
            worker.DoWork += delegate(object sender, DoWorkEventArgs args)
            {
                while (!worker.CancellationPending)
                {
                    Thread.Sleep(new TimeSpan(0,0,1));
                    worker.ReportProgress(0);
                }

                // Marks the run as cancelled, so RunWorkerCompleted sees Cancelled set.
                args.Cancel = true;
            };

            worker.RunWorkerAsync();
        }

        private void worker_Ticked(object sender, ProgressChangedEventArgs e)
        {
            InvokePropertyChanged("CurrentTime");

            // The check runs every second, so the Alarming test keeps the alarm from restarting
            // again and again during the matching minute. Times are compared in twelve-hour form,
            // so an alarm of 7:05 matches both 07:05 and 19:05.
            if (IsOn && CurrentTime == alarmTime && State != AlarmState.Alarming)
            {
                StartAlarming();
            }
        }

        private void StartAlarming()
        {
            State = AlarmState.Alarming;
            InvokeAlarmStarted();
        }

        private void StopAlarming()
        {
            // Returns to Waiting while the alarm is enabled and to the plain clock state
            // otherwise.
            State = IsOn ? AlarmState.Waiting : AlarmState.OnlyClock;
            InvokeAlarmStopped();
        }

        public void SetAlarm(ushort hour, ushort minute)
        {
            AlarmTime = new Time(hour, minute);
        }

        public void AddFiveMinutes()
        {
            // Snoozes: the alarm time becomes now plus five minutes, folded to twelve hours, so at
            // 18:57 it becomes 7:02. Ringing then stops, and the state goes back to Waiting if the
            // alarm is enabled.
            AlarmTime = new Time(DateTime.Now.AddMinutes(5));
            StopAlarming();
        }

        public void TuneOn()
        {
            IsOn = true;
        }

        public void TuneOff()
        {
            IsOn = false;
        }

        /// <summary>
        /// Отображает состояние будильника
        /// </summary>
        public AlarmState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
                InvokePropertyChanged("State");
            }
        }

        /// <summary>
        /// Возвращает текущее время
        /// </summary>
        public Time CurrentTime
        {
            get
            {
                return new Time(DateTime.Now);
            }
        }

        /// <summary>
        /// Возвращает или устанавливает время должного срабатывания будильника
        /// </summary>
        public Time AlarmTime
        {
            get
            {
                return alarmTime;
            }
            set
            {
                alarmTime = value;
                InvokePropertyChanged("AlarmTime");
            }
        }

        /// <summary>
        /// Возвращает или задает значение, определяющее, включен ли будильник
        /// </summary>
        public bool IsOn
        {
            get
            {
                return isOn;
            }
            set
            {
                isOn = value;
                InvokePropertyChanged("IsOn");

                // State is set to Waiting first. When turning off, StopAlarming then moves it to
                // OnlyClock and raises AlarmStopped, so listeners see two State changes.
                State = AlarmState.Waiting;

                if (!value)
                {
                    StopAlarming();
                }
            }
        }

        /// <summary>
        /// Происходит, когда будильник начал звонить
        /// </summary>
        public event EventHandler<EventArgs> AlarmStarted;

        private void InvokeAlarmStarted()
        {
            if (AlarmStarted != null)
            {
                AlarmStarted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Происходит, когда будильник перестал звонить
        /// </summary>
        public event EventHandler<EventArgs> AlarmStopped;

        private void InvokeAlarmStopped()
        {
            if (AlarmStopped != null)
            {
                AlarmStopped(this, new EventArgs());
            }
        }

        /// <summary>
        /// Происходит, когда значение переменной состояния изменяется
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void InvokePropertyChanged(string propertyName)
        {
            InvokePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private void InvokePropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Закрывает текущий экземпляр класса, освобождая все ресурсы
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        ~AlarmWorker()
        {
            Close();
        }

        /// <summary>
        /// CancelAsync only requests a stop, and the loop notices it after its current one-second
        /// sleep.
        /// </summary>
        private void Close()
        {
            if (worker != null)
            {
                worker.CancelAsync();
            }
        }
    }
}
