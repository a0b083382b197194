using System.ComponentModel;

namespace sldtoolboxconfigureaddin
{
    /// <summary>
    /// Reports the progress of a batch check-in to the background worker that runs it.
    /// </summary>
    public class EdmUnlockCallback : EdmLib.IEdmUnlockOpCallback
    {
        private BackgroundWorker m_worker;
        private int m_nSteps;

        public EdmUnlockCallback(BackgroundWorker worker)
        {
            m_worker = worker;
        }

        public void ProgressBegin(int lSteps)
        {
            m_nSteps = lSteps;
        }

        /// <summary>
        /// Returns false to stop the batch when the worker was asked to cancel.
        /// </summary>
        public bool ProgressStep(int lStep, string bsPath)
        {
            if (m_worker == null)
            {
                return true;
            }
            if (m_worker.WorkerReportsProgress && m_nSteps > 0)
            {
                m_worker.ReportProgress(lStep * 100 / m_nSteps, bsPath);
            }
            return !m_worker.CancellationPending;
        }
    }
}
