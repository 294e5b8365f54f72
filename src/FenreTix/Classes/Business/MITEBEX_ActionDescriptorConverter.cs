namespace FenreTix.Classes.Business
{
    /// <summary>
    /// Shows an action descriptor in a property grid as its one-line summary, as the last update
    /// descriptor converter does
    /// </summary>
    internal class MITEBEX_ActionDescriptorConverter : MITEBEX_LastUpdateDescriptorConverter
    {
    }
}
