/*
 * Installer workflow step that stores true for the key SqlServerInstalled in the
 * ApplicationInstaller section through Due_SettingsUtils.SetConfigurationValueFromRegistry.
 */
using log4net;
using System;

using Due.Utils;

namespace Due.ApplicationInstaller.Steps {
	public class Due_AI_SetRegistrySqlServerInstalled : Due_AI_AWorkflowStep {
		#region Properties

		public override string Name {
			get {
				return "Configurazione del PC";
			}
		}

		#endregion

		#region Constructors

		public Due_AI_SetRegistrySqlServerInstalled(Due_AI_IContext context) : base(context) { }

		#endregion

		#region Protected methods

		protected override void InternalExecute() {
			try {
				Due_SettingsUtils.SetConfigurationValueFromRegistry("ApplicationInstaller", "SqlServerInstalled", true);
			} catch(Exception exc) {
				ErrorDescriptor = new Due_ErrorDescriptor("Configurazione del PC", "Si è verificato un problema durante la configurazione del PC.", null, exc, _log);
			}
		}

		#endregion

		#region Private fields

		private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_SetRegistrySqlServerInstalled));

		#endregion
	}
}
