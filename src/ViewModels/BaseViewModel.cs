/*
 * Shared base for the step view models. It provides three events that subclasses raise through
 * their Fire methods, and status and progress properties that raise PropertyChanged for data
 * binding. Its constructor titles and sizes the window passed in. Each Fire method invokes its
 * event synchronously on the calling thread, which in the subclasses shown is a BackgroundWorker
 * thread. When no handler is attached, the Fire method does nothing.
 */
using Client.Business;
using Client.Properties;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Client.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Handlers receive this view model as the sender.
        /// </summary>
        public event EventHandler<EventMessage> NextEvent;
        public void FireNextEvent(string message)
        {
            // EventMessage wraps the given text; the subclasses shown all pass an empty string.
            NextEvent?.Invoke(this, new EventMessage(message));
        }

        public event EventHandler<EventMessage> RestartEvent;
        public void FireRestartEvent(string message)
        {
            RestartEvent?.Invoke(this, new EventMessage(message));
        }

        public event EventHandler<EventMessage> LoadedEvent;
        public void FireLoadedEvent(string message)
        {
            LoadedEvent?.Invoke(this, new EventMessage(message));
        }

        /// <summary>
        /// Every property setter below raises PropertyChanged, even when the value has not changed.
        /// </summary>
        private string _statusTitle;
        public string StatusTitle
        {
            get
            {
                return _statusTitle;
            }
            set
            {
                _statusTitle = value;
                NotifyPropertyChanged();
            }
        }

        private string _statusInformation;
        public string StatusInformation
        {
            get
            {
                return _statusInformation;
            }
            set
            {
                _statusInformation = value;
                NotifyPropertyChanged();
            }
        }

        private string _statusError;
        public string StatusError
        {
            get
            {
                return _statusError;
            }
            set
            {
                _statusError = value;
                NotifyPropertyChanged();
            }
        }

        private bool _nextButtonEnabled;
        public bool NextButtonEnabled
        {
            get
            {
                return _nextButtonEnabled;
            }
            set
            {
                _nextButtonEnabled = value;
                NotifyPropertyChanged();
            }
        }


        private bool _progressBarRunning;
        public bool ProgressBarRunning
        {
            get
            {
                return _progressBarRunning;
            }
            set
            {
                _progressBarRunning = value;
                NotifyPropertyChanged();
            }
        }

        private bool _showProgress;
        public bool ShowProgress
        {
            get
            {
                return _showProgress;
            }
            set
            {
                _showProgress = value;
                NotifyPropertyChanged();
            }
        }

        private bool _showResult;
        public bool ShowResult
        {
            get
            {
                return _showResult;
            }
            set
            {
                _showResult = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Sets the title from the application version and the size from user settings, so every
        /// window built on a subclass opens at the same dimensions.
        /// </summary>
        public BaseViewModel(Window view)
        {
            view.Title = "BRADEDEX M3-M2 Download v" + Helper.GetAppVersion();
            view.Height = Settings.Default.WindowHeight;
            view.Width = Settings.Default.WindowWidth;
        }

        // Declare the event 
        public event PropertyChangedEventHandler PropertyChanged;
        // Create the OnPropertyChanged method to raise the event 
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // CallerMemberName fills propertyName with the name of the calling property, which is
            // why the setters call NotifyPropertyChanged() without arguments.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
