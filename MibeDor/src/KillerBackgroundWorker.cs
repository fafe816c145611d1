/*
 * Extends BackgroundWorker so that a cancel can be requested before or during a run, and a later
 * start request during a pending cancel becomes a restart after the current run completes. The
 * cancel and restart flags are read and written under one lock. CancelAsync, RunWorkerAsync and
 * ReportProgress hide the base methods rather than override them, so calls made through a
 * BackgroundWorker reference bypass this logic.
 */
using System.ComponentModel;

namespace MibeDor
{
    public class KillerBackgroundWorker : BackgroundWorker
    {
        private bool _bCancelPending;
        private bool _bRestartPending;
        private object _lockObject = new object();
        /// <summary>
        /// This counter is shared by all instances and gives each new worker the next number.
        /// </summary>
        private static int _iInstances;
        private int _iInstanceNumber;

        public KillerBackgroundWorker()
        {
            _iInstanceNumber = _iInstances++;
            WorkerReportsProgress = true;
        }

        private bool CancelPending
        {
            get
            {
                lock (_lockObject) { return _bCancelPending; }
            }
            set
            {
                lock (_lockObject) { _bCancelPending = value; }
            }
        }

        private bool RestartPending
        {
            get
            {
                lock (_lockObject) { return _bRestartPending; }
            }
            set
            {
                lock (_lockObject) { _bRestartPending = value; }
            }
        }

        /// <summary>
        /// A restart requested during a cancel starts a fresh run once the current run's completion
        /// handlers have run. Any leftover cancel request is then cleared.
        /// </summary>
        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            base.OnRunWorkerCompleted(e);
            if (RestartPending)
            {
                RestartPending = false;
                if (!IsBusy)
                {
                    RunWorkerAsync();
                }
            }
            CancelPending = false;
        }

        /// <summary>
        /// If a cancel was requested before the work started, the DoWork handlers are skipped
        /// entirely.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            if (CancelPending)
            {
                CancelAsync();
                CancelPending = false;
            }
            else
            {
                base.OnDoWork(e);
            }
        }

        /// <summary>
        /// Only the first call has an effect until the flag is cleared. It stops progress reports,
        /// drops any pending restart, and enables and signals cancellation only if a run is active.
        /// </summary>
        public void CancelAsync()
        {
            if (!CancelPending)
            {
                WorkerReportsProgress = false;
                CancelPending = true;
                RestartPending = false;
                if (IsBusy)
                {
                    WorkerSupportsCancellation = true;
                    base.CancelAsync();
                }
            }
        }

        /// <summary>
        /// When the worker is idle, this starts a run with clean flags. When it is busy, the call
        /// only turns a pending cancel into a pending restart; a busy worker with no pending cancel
        /// ignores it. For example: a run is active, CancelAsync is called, then RunWorkerAsync is
        /// called; when the run completes, OnRunWorkerCompleted starts it again.
        /// </summary>
        public void RunWorkerAsync()
        {
            WorkerReportsProgress = true;
            if (!IsBusy)
            {
                RestartPending = false;
                CancelPending = false;
                base.RunWorkerAsync();
            }
            else
            {
                // The properties lock the same object again, which the reentrant lock allows on
                // the same thread. This keeps the check and both flag updates in one step.
                lock (_lockObject)
                {
                    if (CancelPending)
                    {
                        RestartPending = true;
                        CancelPending = false;
                    }
                }
            }
        }

        /// <summary>
        /// Progress reports are dropped after CancelAsync until the next RunWorkerAsync turns them
        /// back on.
        /// </summary>
        public void ReportProgress(int percentProgress)
        {
            if (WorkerReportsProgress)
            {
                base.ReportProgress(percentProgress);
            }
        }
    }
}
