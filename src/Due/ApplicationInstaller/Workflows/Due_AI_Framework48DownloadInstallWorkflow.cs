/*
 * Runs a fixed sequence of steps. It first checks for an internet connection. When online, it runs
 * the .NET 4.8 download step and then reads the installed framework version from the registry. If
 * no 4.8 version is found and the downloaded file exists, it shows a notice and launches the file.
 * Progress is reported through OnInfo, and when offline only a message box is shown.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Due.ApplicationInstaller.Steps;
using Due.Utils;

namespace Due.ApplicationInstaller.Workflows {
	public class Due_AI_Framework48DownloadInstallWorkflow : Due_AI_AWokflow {
		#region Constructors

		public Due_AI_Framework48DownloadInstallWorkflow(Due_AI_IContext context) : base(context) { }

		#endregion

		public override void Execute() {
			_log.Info("Started");

			OnInfo(20001, "Download software assistenza", "Verifica della disponibilità della connessione ad internet in corso...");
			Due_AI_InternetConnectionCheck checkNetStep = new Due_AI_InternetConnectionCheck(_context);
			checkNetStep.Execute();
			OnInfo(20001, "Download software assistenza", "Verifica della disponibilità della connessione ad internet completata.");

			if (checkNetStep.OnLine) {
				OnInfo(20001, "Download software .NET 4.8", "Download in corso...");
				Due_AI_DownloadFramework48 downloadStep = new Due_AI_DownloadFramework48(_context);
				downloadStep.Execute();

				// Passing null as the default in both calls lets a missing key or value reach the
				// check below as null.
				object subVersionRegistryValue = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Client", "Version", null);
				string stringVersion = Due_StringUtils.ToString(subVersionRegistryValue, null);
				// Substring test: a version of "4.8.03761" skips installation, while "4.7.03062"
				// or null goes on to the installer. The download above runs regardless of this
				// result.
				if (stringVersion == null || !stringVersion.Contains("4.8.")) {
					string PathFile = downloadStep.FullPathFile;
					if (File.Exists(PathFile)) {
						Program.ApplicationContext.ShowMessageBox("Attenzione - informazione selvaRio", "Verrà ora lanciata l'installazione di un programma Microsoft importante. Si prega di eseguirla fino in fondo e successivamente riavviare il computer. grazie", MessageBoxButtons.OK, MessageBoxIcon.Information);
						// Process.Start does not wait for the installer, so the workflow continues
						// and reports completion at once.
						System.Diagnostics.Process.Start(PathFile);
					} else {
						OnInfo(20001, string.Format(PathFile + " NOT found for install .NET framework 4.8"), PathFile + " NOT found for install .NET framework 4.8");
					}
				}

				// Sent on every online run, including when installation was skipped or the file
				// was missing.
				OnInfo(20003, "Download software .NET 4.8", "Download completato.");
			} else {
				Program.ApplicationContext.ShowMessageBox("Nessuna connessione ad internet", "La connessione ad internet non è disponibile, di conseguenza non sarà possibile scaricare il software di assistenza.", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		#region Private fields

		private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_Framework48DownloadInstallWorkflow));

		#endregion
	}
}
