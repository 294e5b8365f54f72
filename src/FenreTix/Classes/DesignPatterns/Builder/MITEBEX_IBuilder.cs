using System.Collections;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.DesignPatterns.Builder
{
    /// <summary>
    /// Builds an instance step by step: Start, the parts, then End
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_IBuilder<OutputType>
    {
        void Start(Hashtable startParameters);

        OutputType End();
    }
}
