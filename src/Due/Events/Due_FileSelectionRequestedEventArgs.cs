/*
 * Event data for a file-selection request: Title and Filter are fixed at construction, while
 * SelectedFilePath is publicly settable so a handler can return the chosen path.
 */
using System;
using System.Runtime.InteropServices;

namespace Due.Events
{
    [ComVisible(true)]
    public class Due_FileSelectionRequestedEventArgs : EventArgs
    {
        public string Title { get; protected set; }
        public string Filter { get; protected set; }
        public string SelectedFilePath { get; set; }

        public Due_FileSelectionRequestedEventArgs(string title, string filter)
        {
            Title = title;
            Filter = filter;
        }
    }
}
