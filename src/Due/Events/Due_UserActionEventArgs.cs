using System.Runtime.InteropServices;

namespace Due.Events
{
    /// <summary>
    /// A question to the user; the handler puts the answer in UserFeedback.
    /// </summary>
    [ComVisible(true)]
    public class Due_UserActionEventArgs<T> : Due_MessageEventArgs
    {
        public Due_UserActionEventArgs(string info, string title, string description) : base(info, title, description)
        {
        }

        public T UserFeedback { get; set; }
    }
}
