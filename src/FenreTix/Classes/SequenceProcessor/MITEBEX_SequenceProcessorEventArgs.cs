using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.SequenceProcessor
{
    /// <summary>
    /// The processor, the output built so far (null when the sequence starts) and the index of
    /// the item (-1 for the events of the whole sequence).
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_SequenceProcessorEventArgs<T> : EventArgs
    {
        public MITEBEX_SequenceProcessorEventArgs(MITEBEX_ISequenceProcessor<T> source, List<T> output, int index)
        {
            Source = source;
            Output = output;
            Index = index;
        }

        public MITEBEX_ISequenceProcessor<T> Source { get; private set; }

        public List<T> Output { get; private set; }

        public int Index { get; private set; }
    }
}
