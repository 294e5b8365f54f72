using System;
using Due.Utils;

namespace Due.ApplicationInstaller
{
	/// <summary>
	/// Workflow step di decompressione del pacchetto di aggiornamento
	/// </summary>
	public class Due_AI_PrepareManualUpdatePackage : Due_AI_AWorkflowStep
	{
		private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Due_AI_PrepareManualUpdatePackage));
		public override string Name
		{
			get { return "Preparazione dell'aggiornamento"; }
		}
		/// <summary>
		/// Inizializza nuova istanza della classe
		/// </summary>
		/// <param name="context">Contesto</param>
		public Due_AI_PrepareManualUpdatePackage(Due_AI_IContext context)
			: base(context)
		{
			if (context.UpgradeHandler == null)
				throw new System.ArgumentException("context.UpgradeHandler can not be null");
		}
		/// <summary>
		/// Decomprime il pacchetto di aggiornamento
		/// </summary>
		protected override void InternalExecute()
		{
			try
			{
				// Unlike the downloaded-package step, nothing is logged here on success; only a
				// failure leaves a trace, through the error descriptor.
				_context.UpgradeHandler.DecompressManualUpdatePackageContentToDefaultUpdatesLocation();
			}
			catch (Exception ex)
			{
				// The exception is caught rather than propagated, so the workflow learns of the
				// failure only through ErrorDescriptor.
				ErrorDescriptor = new Due_ErrorDescriptor("Analisi dell'aggiornamento fallita",
					"Si è verificato un problema durante l'analisi dell'aggiornamento.", null, ex, _log);
			}
		}
	}
}
