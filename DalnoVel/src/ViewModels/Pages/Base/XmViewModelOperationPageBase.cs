/*
 * Runs a page's long operation on a BackgroundWorker and tracks whether it has finished.
 * Initialize builds the command and the worker, wires DoWork to the abstract DoOperation, and
 * executes the command at once, so the derived operation starts every time Initialize runs.
 * Derived pages report progress through ReportProgressEvent, whose handler raises change notices
 * for progressValue and progressText, and poll IsOperationCancelled to stop. On completion the
 * error is logged and both worker and command are dropped, so a new run needs Initialize again.
 */
using System;
using System.ComponentModel;
using DalnoVel.Commands;
using System.Windows.Input;
using DalnoVel.Utils;

namespace DalnoVel.ViewModels.Pages.Base
{
    public abstract class XmViewModelOperationPageBase : XmViewModelPageBase
    {
        public XmViewModelOperationPageBase()
        {
        }

        protected override void Initialize()
        {
            IsOperationFinished = false;
            // The lambda reads _operationWorkerThread when executed, not when created, so the
            // worker only has to exist by the Execute call below.
            _operationWorkCommand = new XmRelayCommand(param => _operationWorkerThread.RunWorkerAsync());
            
            _operationWorkerThread = new BackgroundWorker();
            _operationWorkerThread.DoWork += new DoWorkEventHandler(DoWork);
            _operationWorkerThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);
            _operationWorkerThread.WorkerReportsProgress = true;
            _operationWorkerThread.ProgressChanged += new ProgressChangedEventHandler(XmViewModelOperationPageBase_ProgressChanged);
            _operationWorkerThread.WorkerSupportsCancellation = true;
            // Starts the worker immediately; DoWork then runs DoOperation on a thread-pool thread.
            RunOperation.Execute(null);
            Console.WriteLine("Initialize");
        }

        protected void XmViewModelOperationPageBase_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Only raises notices; the derived page must store the values before calling
            // ReportProgressEvent.
            OnPropertyChanged("progressValue");
            OnPropertyChanged("progressText");
        }
        
        public ICommand RunOperation
        {
            get 
            {
                Console.WriteLine("RunOperation");
                return _operationWorkCommand; 
            }
        }

        protected void DoWork(object sender, DoWorkEventArgs args)
        {
            Console.WriteLine("DoWork");
            DoOperation();
        }

        public abstract void DoOperation();

        protected void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            if (args.Error != null)
            {
                XmLogger.Logger.Error(args.Error.ToString());
            }

            if (IsOperationFinished)
            {
                // Makes WPF re-evaluate CanExecute so buttons reflect the finished state.
                CommandManager.InvalidateRequerySuggested();
            }

            // From here on RunOperation returns null, ReportProgressEvent and ReportCancelEvent do
            // nothing, and IsOperationCancelled returns true until Initialize runs again.
            _operationWorkCommand = null;
            if (_operationWorkerThread != null)
            {
                _operationWorkerThread.Dispose();
                _operationWorkerThread = null;
            }
        }

        internal override bool IsPageValid()
        {
            return IsOperationFinished;
        }

        public bool IsOperationFinished
        {
            get
            {
                return _bIsOperationFinished;
            }
            set
            {
                if (value == _bIsOperationFinished)
                    return;

                _bIsOperationFinished = value;
                OnPropertyChanged("IsOperationFinished");
            }
        }

        protected void ReportProgressEvent(int percentProgress, string userState)
        {
            if (_operationWorkerThread != null)
            {
                XmLogger.Logger.Info("Progress percent: " + percentProgress.ToString() + " State message: " + userState);
                // Only the percentage reaches the worker; userState is logged but not passed on.
                _operationWorkerThread.ReportProgress(percentProgress);
            }
        }
        public void ReportCancelEvent()
        {
            if (_operationWorkerThread != null)
            {
                // Only sets CancellationPending; the operation stops only if it polls
                // IsOperationCancelled.
                _operationWorkerThread.CancelAsync();
            }
        }

        protected bool IsOperationCancelled()
        {
            bool cancelled = true; // return for no _operationWorkerThread
            if (_operationWorkerThread != null)
            {
                cancelled = _operationWorkerThread.CancellationPending;
            }
            return cancelled;
        }

        protected BackgroundWorker _operationWorkerThread = null;
        protected ICommand _operationWorkCommand = null;
        private bool _bIsOperationFinished = false;
    }
}
