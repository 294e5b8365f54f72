#region using

using System.Drawing;
using System.Windows.Forms;

using Due.Windows.Forms;

#endregion

namespace Due.ApplicationInstaller.Windows.Forms
{
    /// <summary>
    /// Fumetto non modale, in basso a destra sopra le altre finestre, con l'avanzamento di
    /// un'operazione in più passi: un titolo e l'elenco dei passi.
    /// </summary>
    public class Due_FrmBalloon : Due_Form
    {
        private readonly Label _lblTitle;
        private readonly Label _lblText;

        public Due_FrmBalloon()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = SystemColors.Info;

            _lblTitle = new Label();
            _lblTitle.AutoSize = true;
            _lblTitle.Font = new Font(Font, FontStyle.Bold);

            _lblText = new Label();
            _lblText.AutoSize = true;
            _lblText.Font = new Font(FontFamily.GenericMonospace, Font.Size);

            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.FlowDirection = FlowDirection.TopDown;
            panel.AutoSize = true;
            panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel.Padding = new Padding(8);
            panel.Controls.Add(_lblTitle);
            panel.Controls.Add(_lblText);
            Controls.Add(panel);
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        public void Display(string title, string text)
        {
            _lblTitle.Text = title;
            _lblText.Text = text;
            if (!Visible)
            {
                Show();
            }
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width, area.Bottom - Height);
            Refresh();
        }
    }
}
