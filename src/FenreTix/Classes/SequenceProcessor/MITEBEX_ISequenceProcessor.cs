using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.SequenceProcessor
{
    /// <summary>
    /// A sequence that runs a delegate once per index and collects what the delegate adds to a
    /// new list, raising events around the whole run and around each item.
    /// </summary>
    [ComVisible(true)]
    public interface MITEBEX_ISequenceProcessor<T> : IList<T>
    {
        MITEBEX_SequenceProcessorDelegate<T> OuterProcessingFunction { get; set; }

        List<T> ProcessSequence(List<T> src, MITEBEX_SequenceProcessorDelegate<T> oPF);
        List<T> ProcessSequence(List<T> src);
        List<T> ProcessSequence(T[] src, MITEBEX_SequenceProcessorDelegate<T> oPF);
        List<T> ProcessSequence(T[] src);
        List<T> ProcessSequence();

        event MITEBEX_SequenceProcessorEventHandler<T> ProcessingSequenceStarted;
        event MITEBEX_SequenceProcessorEventHandler<T> ProcessingSequenceFinished;
        event MITEBEX_SequenceProcessorEventHandler<T> ProcessingItemStarted;
        event MITEBEX_SequenceProcessorEventHandler<T> ProcessingItemFinished;

        bool IsWorking { get; }
        bool GetWorkingState();
    }
}
