using System.Runtime.InteropServices;

namespace FenreTix.Classes.Utils {
	/// <summary>
	/// Describe an enumerator with 3 possible values.
	/// </summary>
	[ComVisible(true)]
	public enum MITEBEX_YesNoUnknow {
		/// <summary>
		/// Unknow is -1 so that No and Yes keep the values 0 and 1.
		/// </summary>
		Unknow = -1,
		No = 0,
		Yes = 1
	}
}
