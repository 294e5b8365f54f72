#region using

using System;
using System.Windows.Forms;

using Due.Windows.Forms;
using DueApplicationInstaller.Due.ApplicationInstaller.Utils;

using Resources = DueApplicationInstaller.Resources;

#endregion

namespace Due.ApplicationInstaller.Windows.Forms
{
    /// <summary>
    /// Finestra di stato: un passo per riga, con l'immagine del passo in corso, completato o in errore,
    /// e sotto i messaggi dell'esecuzione; si ridisegna a ogni cambio, perché l'esecuzione occupa il
    /// thread dell'interfaccia. Chiusa dall'utente si riduce a icona.
    /// </summary>
    public class Due_FrmProcessStatus : Due_Form
    {
        private const string IMAGE_LOADING = "loading";
        private const string IMAGE_DONE = "done";
        private const string IMAGE_ERROR = "error";

        private readonly ListView _lvwSteps;
        private readonly TextBox _txtMessages;

        public Due_FrmProcessStatus()
        {
            Text = Program.UpdaterName;
            Icon = Resources.TrayIconDUE;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Width = 480;
            Height = 360;

            ImageList images = new ImageList();
            images.Images.Add(IMAGE_LOADING, Resources.loading);
            images.Images.Add(IMAGE_DONE, Resources.done);
            images.Images.Add(IMAGE_ERROR, Resources.error);

            _lvwSteps = new ListView();
            _lvwSteps.Dock = DockStyle.Fill;
            _lvwSteps.View = View.Details;
            _lvwSteps.HeaderStyle = ColumnHeaderStyle.None;
            _lvwSteps.FullRowSelect = true;
            _lvwSteps.SmallImageList = images;
            _lvwSteps.Columns.Add("Operazione", 440);

            _txtMessages = new TextBox();
            _txtMessages.Dock = DockStyle.Bottom;
            _txtMessages.Height = 100;
            _txtMessages.Multiline = true;
            _txtMessages.ReadOnly = true;
            _txtMessages.ScrollBars = ScrollBars.Vertical;

            Controls.Add(_lvwSteps);
            Controls.Add(_txtMessages);
        }

        public void StepStarted(string name)
        {
            ListViewItem item = GetStepItem(name);
            Due_AI_StepInfo step = (Due_AI_StepInfo)item.Tag;
            step.StartedAt = DateTime.Now;
            step.CompletedAt = null;
            item.ImageKey = IMAGE_LOADING;
            item.EnsureVisible();
            Application.DoEvents();
        }

        public void StepCompleted(string name, bool outcome)
        {
            ListViewItem item = GetStepItem(name);
            ((Due_AI_StepInfo)item.Tag).CompletedAt = DateTime.Now;
            item.ImageKey = outcome ? IMAGE_DONE : IMAGE_ERROR;
            Application.DoEvents();
        }

        public void ShowMessage(string title, string description)
        {
            _txtMessages.AppendText(string.Format("{0}: {1}{2}", title, description, System.Environment.NewLine));
            Application.DoEvents();
        }

        private ListViewItem GetStepItem(string name)
        {
            if (_lvwSteps.Items.ContainsKey(name))
            {
                return _lvwSteps.Items[name];
            }
            ListViewItem item = _lvwSteps.Items.Add(name, name, IMAGE_LOADING);
            item.Tag = new Due_AI_StepInfo(name);
            return item;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                WindowState = FormWindowState.Minimized;
            }
            base.OnFormClosing(e);
        }
    }
}
