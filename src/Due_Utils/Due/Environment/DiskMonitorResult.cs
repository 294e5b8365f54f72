/*
 * Holds three alert flags with JSON and readable-text forms of one result.
 */
namespace Due_Utils.Due.Environment {

	[System.Runtime.InteropServices.ComVisible(true)]
	public class DiskMonitorResult {
		public bool Alert;
		public string JsonData;
		public string ReadableText;
		public bool HealthAlert;
		public bool WriteAlert;
	}

}
