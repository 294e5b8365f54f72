/*
 * Shows a message box that tries to appear above all other windows, even when the calling process
 * is not in the foreground. The box runs on its own STA thread and is owned by a tiny, off-screen,
 * top-most form. The caller blocks until the user closes the box.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Due.BootStrapper
{
    internal static class TopMostAlert
    {
        [DllImport("User32.dll")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("User32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll")]
        static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("User32.dll")]
        static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("User32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("kernel32.dll")]
        static extern uint GetCurrentThreadId();

        public static DialogResult Show(
            string message,
            string title,
            MessageBoxButtons buttons = MessageBoxButtons.OK,
            MessageBoxIcon icon = MessageBoxIcon.Information,
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            // Written by the dialog thread and read only after Join, so the caller gets the button
            // the user chose.
            DialogResult dr = DialogResult.None;

            var thread = new Thread(() =>
            {
                using (var f = new Form())
                {
                    // A 1x1 form placed far off-screen cannot be seen, but it still gives the
                    // message box a top-most owner window.
                    f.Size = new System.Drawing.Size(1, 1);
                    f.StartPosition = FormStartPosition.Manual;
                    f.Location = new System.Drawing.Point(-2000, -2000);
                    f.TopMost = true;
                    f.Show();

                    // forza foreground con il trucco AttachThreadInput (può fallire se bloccato)
                    ForceForeground(f.Handle);

                    dr = MessageBox.Show(f, message, title, buttons, icon, defaultButton);
                }
            });

            // Windows Forms needs a single-threaded apartment. IsBackground keeps this thread from
            // holding the process open when it exits.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            thread.Join();

            return dr;
        }


        /// <summary>
        /// Windows limits SetForegroundWindow for threads that do not own the foreground input.
        /// Attaching this thread's input to the foreground window's thread lifts that limit, and
        /// the attachment is removed straight after.
        /// </summary>
        private static void ForceForeground(IntPtr hWnd)
        {
            uint currentThreadId = GetCurrentThreadId();
            var fgWnd = GetForegroundWindow();
            uint fgProc;
            uint fgThreadId = GetWindowThreadProcessId(fgWnd, out fgProc);

            if (fgThreadId != currentThreadId)
            {
                AttachThreadInput(currentThreadId, fgThreadId, true);
                SetForegroundWindow(hWnd);
                BringWindowToTop(hWnd);
                AttachThreadInput(currentThreadId, fgThreadId, false);
            }
            else
            {
                SetForegroundWindow(hWnd);
                BringWindowToTop(hWnd);
            }
        }
    }
}
