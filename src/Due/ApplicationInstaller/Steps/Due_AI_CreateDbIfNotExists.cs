/*
 * Runs the database-creation command as one installer workflow step, using the target instance,
 * database name and credentials held in the shared context. Failures are not thrown to the caller;
 * they are captured as an error descriptor on the step.
 */
using System;
using log4net;
using Due.Data;

namespace Due.ApplicationInstaller.Steps
{
    public class Due_AI_CreateDbIfNotExists : Due_AI_AWorkflowStep
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_CreateDbIfNotExists));

        public override string Name
        {
            get { return "Creazione del database"; }
        }

        /// <summary>
        /// Throws ArgumentException at construction when any of these three context members is
        /// null, so the step is never built on an incomplete context.
        /// </summary>
        public Due_AI_CreateDbIfNotExists(Due_AI_IContext context) : base(context)
        {
            if (context.SoftwareInstanceInfoManager == null) throw new ArgumentException("context.SoftwareInstanceInfoManager can not be null");
            if (context.ProductExecutableFile == null) throw new ArgumentException("context.ProductExecutableFile can not be null");
            if (context.CompressionManager == null) throw new ArgumentException("context.CompressionManager can not be null");
        }

        protected override void InternalExecute()
        {
            try
            {
                _log.Info("Creating database...");
                Due_CreateNewDatabaseIfNeededCommand cmd = new Due_CreateNewDatabaseIfNeededCommand();
                cmd.Execute(_context.TargetInstanceName, _context.DbNameToCreate, _context.UserNameToCreateDb, _context.PasswordToCreateDb);
                _log.Info("Database has been created.");
            }
            catch (Exception ex)
            {
                // Recording the error instead of rethrowing lets the calling workflow inspect the
                // step afterwards; the step's logger is handed to the descriptor as well.
                ErrorDescriptor = new Due.Utils.Due_ErrorDescriptor("Verifica del database POS", "Si è verificato un problema durante la creazione del database.", null, ex, _log);
            }
        }
    }
}
