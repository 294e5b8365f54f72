#region using

using System;
using System.Collections;
using System.Windows.Forms;

using log4net;

using Due.ApplicationInstaller.Windows.Forms;
using Due.BootStrapper;
using Due.Events;
using Due.Utils;
using DueApplicationInstaller.Due.ApplicationInstaller.Utils;

using Resources = DueApplicationInstaller.Resources;

#endregion

namespace Due.ApplicationInstaller
{
    /// <summary>
    /// Contesto dell'applicazione: l'icona nella barra di notifica, la finestra di stato con i passi
    /// dell'esecuzione e le domande all'utente. L'esecuzione parte con il ciclo dei messaggi e, finita,
    /// chiude il programma.
    /// </summary>
    public class Due_AI_ApplicationContext : ApplicationContext
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_ApplicationContext));

        private const int BALLOON_TIMEOUT = 3000;

        private readonly Hashtable _parameters;
        private readonly NotifyIcon _notifyIcon;
        private readonly Due_FrmProcessStatus _processStatusForm;

        public Due_AI_ApplicationContext(Hashtable parameters)
        {
            _parameters = parameters;

            _notifyIcon = new NotifyIcon();
            _notifyIcon.Icon = Resources.TrayIconDUE;
            _notifyIcon.Text = Resources.NotifyIconText;
            _notifyIcon.Visible = true;
            _notifyIcon.ShowBalloonTip(BALLOON_TIMEOUT, Resources.NotifyIconStartupTitle, Resources.NotifyIconStartupText, ToolTipIcon.Info);
            // un'esecuzione può chiudere il programma da sé (Environment.Exit): l'icona va tolta prima
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => _notifyIcon.Dispose();

            _processStatusForm = new Due_FrmProcessStatus();
            _processStatusForm.Show();

            Application.Idle += Application_Idle;
        }

        public Due_FrmProcessStatus ProcessStatusForm
        {
            get { return _processStatusForm; }
        }

        #region execution

        private void Application_Idle(object sender, EventArgs e)
        {
            Application.Idle -= Application_Idle;
            try
            {
                Execute();
            }
            catch (Exception ex)
            {
                _log.Error("Execute", ex);
            }
            finally
            {
                Complete();
            }
        }

        /// <summary>
        /// L'esecuzione richiesta dai parametri della riga di comando.
        /// </summary>
        private void Execute()
        {
            _log.InfoFormat("Esecuzione con {0} parametri", _parameters.Count);

            Due_BootStrapperWorkFlow workflow = new Due_BootStrapperWorkFlow();
            workflow.Info = Workflow_Info;
            workflow.Warning = Workflow_Warning;
            workflow.Error = Workflow_Error;
            workflow.UserActionRequested = Workflow_UserActionRequested;
            workflow.FileSelectionRequested = Workflow_FileSelectionRequested;
            workflow.StepStarted = (sender, e) => StepStarted(e.Step.Name);
            workflow.StepCompleted = (sender, e) => StepCompleted(e.Step.Name, e.Step.Outcome);
            workflow.Execute(_parameters);

            StoreInstallationDate(workflow.InstallationDate);
        }

        /// <summary>
        /// La data di installazione differita di un aggiornamento scaricato, letta all'avvio successivo.
        /// </summary>
        private static void StoreInstallationDate(DateTime? installationDate)
        {
            if (!installationDate.HasValue)
            {
                return;
            }
            Due_SettingsUtils.SetConfigurationValueFromRegistry(@"DUE\NSIS", "InstallationDate", installationDate.Value);
        }

        /// <summary>
        /// Fine dell'esecuzione: toglie l'icona e chiude il programma.
        /// </summary>
        public void Complete()
        {
            _notifyIcon.Visible = false;
            ExitThread();
        }

        #endregion

        #region steps

        public void StepStarted(string name)
        {
            _processStatusForm.StepStarted(name);
        }

        public void StepCompleted(string name, bool outcome)
        {
            _processStatusForm.StepCompleted(name, outcome);
        }

        #endregion

        #region messages and requests of the workflow

        public void Workflow_Info(object sender, Due_MessageEventArgs e)
        {
            _processStatusForm.ShowMessage(e.Title, e.Description);
        }

        public void Workflow_Warning(object sender, Due_MessageEventArgs e)
        {
            _processStatusForm.ShowMessage("Attenzione - " + e.Title, e.Description);
        }

        public void Workflow_Error(object sender, Due_ErrorMessageEventArgs e)
        {
            _log.Error(string.Format("{0} ({1}): {2}", e.Title, e.Code, e.Description), e.Exception);
            _processStatusForm.ShowMessage("Errore - " + e.Title, e.Description);
        }

        public void Workflow_UserActionRequested(object sender, Due_UserActionEventArgs<bool> e)
        {
            e.UserFeedback = ShowMessageBox(e.Title, e.Description, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public void Workflow_FileSelectionRequested(object sender, Due_FileSelectionRequestedEventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = e.Title;
                dialog.Filter = e.Filter;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    e.SelectedFilePath = dialog.FileName;
                }
            }
        }

        #endregion

        #region dialogs

        public DialogResult ShowMessageBox(string title, string message, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(message, title, buttons, icon);
        }

        /// <summary>
        /// Chiede il prodotto, la versione e se installare la demo; se l'utente annulla lancia
        /// OperationCanceledException.
        /// </summary>
        public Due_SoftwareToInstallInfo SelectSoftwareToInstall()
        {
            using (Due_FrmSoftwareSelection form = new Due_FrmSoftwareSelection())
            {
                if (form.ShowDialog() != DialogResult.OK)
                {
                    throw new OperationCanceledException("Selezione del software da installare annullata");
                }
                return form.SoftwareToInstall;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Application.Idle -= Application_Idle;
                _notifyIcon.Dispose();
                _processStatusForm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
