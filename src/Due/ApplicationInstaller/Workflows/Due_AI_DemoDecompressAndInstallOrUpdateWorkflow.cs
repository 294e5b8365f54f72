/*
 * Sets up a demo in two steps in a fixed order: unpack the demo's installation package, then
 * install or restore it, with both steps sharing the same context and demo. Each step records
 * failure on itself instead of throwing. The workflow checks the step's Outcome after each run
 * and, on failure, raises error 30002 with the step's message and exception. A failed unpack stops
 * the workflow before installation is attempted.
 */
using System;
using Due.ApplicationInstaller.Steps;
using Due.DemoManagement;
using log4net;

namespace Due.ApplicationInstaller.Workflows
{
    public class Due_AI_DemoDecompressAndInstallOrUpdateWorkflow : Due_AI_AWokflow
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(Due_AI_DemoDecompressAndInstallOrUpdateWorkflow));

        public Demo Demo { get; protected set; }

        public Due_AI_DemoDecompressAndInstallOrUpdateWorkflow(Due_AI_IContext context, Demo demo) : base(context)
        {
            Demo = demo;
        }

        public override void Execute()
        {
            _log.Info("Started");

            Due_AI_DecompressDemoInstallationPackage decompressStep = new Due_AI_DecompressDemoInstallationPackage(_context, Demo);
            decompressStep.Execute();

            if (decompressStep.Outcome == false)
            {
                // ErrorDescriptor may be null even when Outcome is false, so message and exception
                // fall back to null. String.Format renders a null argument as empty, so the text
                // then begins with the newline.
                String stepMessage = decompressStep.ErrorDescriptor == null ? null : decompressStep.ErrorDescriptor.Message;
                Exception stepException = decompressStep.ErrorDescriptor == null ? null : decompressStep.ErrorDescriptor.Error;

                OnError(30002, "Gestione delle demo", String.Format("{0}\nImpossibile continuare.", stepMessage), stepException);
                return;
            }

            Due_AI_InstallOrRestoreDemo installDemo = new Due_AI_InstallOrRestoreDemo(_context, Demo);
            installDemo.Execute();

            if (installDemo.Outcome  == false)
            {
                String stepMessage = installDemo.ErrorDescriptor == null ? null : installDemo.ErrorDescriptor.Message;
                Exception stepException = installDemo.ErrorDescriptor == null ? null : installDemo.ErrorDescriptor.Error;

                // No return follows because this is the last step; the error is raised and Execute
                // ends.
                OnError(30002, "Gestione delle demo", String.Format("{0}\nImpossibile continuare.", stepMessage), stepException);
            }
        }
    }
}
