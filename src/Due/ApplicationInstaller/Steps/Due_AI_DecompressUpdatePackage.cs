using System;

namespace Due.ApplicationInstaller.Steps
{
	/// <summary>
	/// Workflow step di decompressione del pacchetto di aggiornamento
	/// </summary>
	public class Due_AI_DecompressUpdatePackage : Due_AI_AWorkflowStep
	{
		/// <summary>
		/// Logger is static and per type, so entries are tagged with this step's class.
		/// </summary>
		private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(Due_AI_DecompressUpdatePackage));
		public override string Name
		{
			get { return "Decompressione dell' aggiornamento"; }
		}
		/// <summary>
		/// Inizializza nuova istanza della classe
		/// </summary>
		/// <param name="context">Contesto</param>
		public Due_AI_DecompressUpdatePackage(Due_AI_IContext context)
			: base(context)
		{
			// The check runs at construction, so a context without an upgrade handler fails before
			// the workflow starts rather than mid-run.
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
				_log.Info("Decompressing update package...");
				_context.UpgradeHandler.Decompress();
				_log.Info("The update package has been decompressed.");
			}
			catch (Exception ex)
			{
				// Failures are not rethrown; setting ErrorDescriptor is how this step reports
				// failure, with an Italian title and message for display.
				ErrorDescriptor = new Due.Utils.Due_ErrorDescriptor("Decompressione del pacchetto di aggiornamento fallita", "Si è verificato un errore durante la decompressione dell'aggiornamento.", null, ex, _log);
			}
		}
	}
}
