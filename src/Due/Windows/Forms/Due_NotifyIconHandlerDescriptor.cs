/*
 * Plain data holder for a user notification: its timeout, title, text and ToolTipIcon. It contains
 * no logic.
 */
#region using

using Due.Sys;
using System.Runtime.InteropServices;
using System.Windows.Forms;

#endregion

namespace Due.Windows.Forms
{
    /// <summary>
    /// Descrittore della notifica all'utente
    /// </summary>
    [ComVisible(true)] 
    public class Due_NotifyIconHandlerDescriptor
    {
        public int Timeout { get; set; }
        public string Title { get; set; }
        public string Text  { get; set; }
        public ToolTipIcon Icon { get; set; }
    }
}
