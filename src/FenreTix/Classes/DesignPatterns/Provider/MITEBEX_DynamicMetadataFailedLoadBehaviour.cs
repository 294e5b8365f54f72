using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Provider
{
    /// <summary>
    /// What to do with a container's metadata when its dynamic item cannot be found
    /// </summary>
    [ComVisible(true)]
    public enum MITEBEX_DynamicMetadataFailedLoadBehaviour
    {
        KeepContainerReference = 0,
        NullifyContainerReference,
        RecreateItemUsingMetadata
    }
}
