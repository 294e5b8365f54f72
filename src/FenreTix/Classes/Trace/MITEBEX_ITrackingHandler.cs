/*
 * Read-only tracking figures for an object: timestamps, elapsed times, and counters of assignments
 * and requests.
 */
using System;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Trace {
	[ComVisible(true)]
	public interface MITEBEX_ITrackingHandler {
		TimeSpan LastRequestElapsedTime { get; }
		TimeSpan LifeTime { get; }
		DateTime AllocationDateTime { get; }
		DateTime LastAssignmentDateTime { get; }
		DateTime LastRequestDateTime { get; }
		Int32 AssignmentsCounter { get; }
		Int32 RequestsCounter { get; }
	
	}
}
