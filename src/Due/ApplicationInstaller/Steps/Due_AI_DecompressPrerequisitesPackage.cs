/*
 * Wraps decompression of the prerequisites package as a workflow step. It delegates the work to
 * the context's upgrade handler and logs before and after. Any exception is recorded as an error
 * descriptor and not rethrown.
 */
using System;
using log4net;
using Due.Utils;

namespace Due.ApplicationInstaller.Steps
{
	public class Due_AI_DecompressPrerequisitesPackage : Due_AI_AWorkflowStep
	{
		#region Private statics and constants

		private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_DecompressPrerequisitesPackage));

		#endregion

		#region Overrides

		public override string Name
		{
			get { return "Decompressione del pacchetto di installazione dei prerequisiti"; }
		}

		#endregion

		#region Constructor(s)

		public Due_AI_DecompressPrerequisitesPackage(Due_AI_IContext context) : base(context)
		{
			// The handler is checked here so that InternalExecute can call it without a null
			// check, and a context without one fails at construction.
			if (context.UpgradeHandler == null) throw new ArgumentException("context.UpgradeHandler can not be null");
		}
		
		#endregion

		#region Private methods

		protected override void InternalExecute()
		{
			try
			{
				_log.Info("Decompressing prerequisites package...");
				
				_context.UpgradeHandler.DecompressPrerequisites();
				
				_log.Info("The prerequisites package has been decompressed.");
			}
			catch (Exception e)
			{
				// The exception is swallowed, so the failure surfaces only through
				// ErrorDescriptor.
				ErrorDescriptor = new Due_ErrorDescriptor("Decompressione del pacchetto di installazione dei prerequisiti", "Si è verificato un errore durante la decompressione dei prerequisiti.", null, e, _log);
			}
		}

		#endregion
								
	}
}
