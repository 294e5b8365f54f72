/*
 * Asks the application's UI which product to install and copies the answer onto the shared context
 * as one workflow step. The chosen product's id, name, version and demo flag become context fields
 * that later steps can read. A failure while choosing is caught and stored as an ErrorDescriptor.
 */
using System;
using System.Windows.Forms;

using Due.Utils;

namespace Due.ApplicationInstaller.Steps
{
    public class Due_AI_SelezioneSoftwareDaInstallare : Due_AI_AWorkflowStep
    {
        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Due_AI_SelezioneSoftwareDaInstallare));


        public override string Name
        {
            get { return "Selezione del software da installare"; }
        }


        public Due_AI_SelezioneSoftwareDaInstallare(Due_AI_IContext context)
            : base(context)
        {
        }

        protected override void InternalExecute()
        {
            try
            {
                DueApplicationInstaller.Due.ApplicationInstaller.Utils.Due_SoftwareToInstallInfo _to_install = Program.ApplicationContext.SelectSoftwareToInstall();

                // A null selection throws here and is caught below like any other failure; a throw
                // before this line leaves all four fields unchanged.
                _context.IdDelSoftwareDaInstallare = _to_install.ProductId;
                _context.NomeDelSoftwareDaInstallare = _to_install.ProductName;
                _context.VersioneDelSoftwareDaInstallare = _to_install.ProductVersion;
                _context.WantToInstallDemo = _to_install.Demo;
            }
            catch (Exception _ex)
            {
                ErrorDescriptor = new Due_ErrorDescriptor("Gestione demo", "Si è verificato un problema durante la gestione delle demo.", null, _ex, _log);
            }
        }

    }
}
