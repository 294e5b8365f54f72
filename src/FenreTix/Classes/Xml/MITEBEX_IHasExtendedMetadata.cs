/*
 * Lets an item carry an arbitrary XmlDocument of extended metadata. The System.ComponentModel
 * attributes make the property visible in property grids under the Features category, with the
 * given description.
 */
using System.Runtime.InteropServices;
using System.Xml;
using FenreTix.Classes.MetaData;

namespace FenreTix.Classes.Xml {

	[ComVisible(true)]
    public interface MITEBEX_IHasExtendedMetadata {
		/// <summary>
		/// Extended metadata of the item
		/// </summary>
		[MITEBEX_DataInterfaceField(MITEBEX_Direction.InputOutput, MITEBEX_KeyType.DataField)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("Extended metadata of the item")]
		[System.ComponentModel.Category("Features")]
		XmlDocument ExtendedMetadata { get; set; }
	}
}
