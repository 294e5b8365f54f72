using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.SequenceProcessor
{
    /// <summary>
    /// Processes the item at index of the source sequence, adding its results to output.
    /// </summary>
    [ComVisible(true)]
    public delegate void MITEBEX_SequenceProcessorDelegate<T>(MITEBEX_ISequenceProcessor<T> source, List<T> output, int index);
}
