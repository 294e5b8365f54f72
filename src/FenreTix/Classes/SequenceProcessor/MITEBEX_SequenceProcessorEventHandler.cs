/*
 * Handler signature for the four sequence processor events; handlers receive the sender and the
 * processor, the output and the index.
 */
using System.Runtime.InteropServices;

namespace FenreTix.Classes.SequenceProcessor
{
    [ComVisible(true)]
    public delegate void MITEBEX_SequenceProcessorEventHandler<T>(object sender, MITEBEX_SequenceProcessorEventArgs<T> e);
}
