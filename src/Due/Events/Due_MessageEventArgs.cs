/*
 * Event arguments adding a title and description to the base info text. The constructor does not
 * set Code, so it stays 0 unless assigned.
 */
using System.Runtime.InteropServices;

namespace Due.Events
{
    [ComVisible(true)]
    public class Due_MessageEventArgs : Due_EventArgs
    {
        public Due_MessageEventArgs(string info, string title, string description) : base(info)
        {
            Title = title;
            Description = description;
        }

        public int Code { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
