/*
 * Models a message template with a key, a title and a body, where the body holds the code of an
 * XSL stylesheet stored in a data source. Each constructor passes that data source through
 * SetMessageTemplateStylesDataSource, which rejects null, so GetStyleSheet and SetStyleSheet can
 * rely on it. XML serialization writes the base class's content first and then the key under the
 * "key" tag name. Reading the key on deserialization is wrapped so that its failures surface as a
 * deserialization exception. RemoveString affects only the title.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.ComponentModel;
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Text;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.Messaging
{
	#region MITEBEX_MessageTemplate
	/// <summary>
	/// Message template constituted by a title, an identification key and a stylesheet identification key
	/// </summary>
	[
	Browsable(true),
	Description("Message template constituted by a title, an identification key and a stylesheet identification key"),
	ComVisible(true)
	]
	public sealed class MITEBEX_MessageTemplate : MITEBEX_GenericTextParagraph<string, string>
	{
		#region Private Constants
		private const string _keyTagName = "key";
		#endregion

		#region Private Variables
		private MITEBEX_IDAL _messageTemplateStylesSource;
		#endregion

		#region Public Properties
		[
		Browsable(true),
		Description("The key that uniquely identifies the template")
		]
		public string Key {
			get {
				return this._key;
			}
			set {
				this._key = MITEBEX_Utils.SafeCastToString(value);
			}
		}
		private string _key = string.Empty;

		#endregion

		#region Construction
		public MITEBEX_MessageTemplate(MITEBEX_IDAL messageTemplateStylesSource)
		{
			this.SetMessageTemplateStylesDataSource(messageTemplateStylesSource);
		}

		public MITEBEX_MessageTemplate(string key, MITEBEX_IDAL messageTemplateStylesSource)
			: base()
		{
			// The constructors assign _key directly, which bypasses the SafeCastToString
			// conversion done by the Key setter.
			this._key = key;
			this.SetMessageTemplateStylesDataSource(messageTemplateStylesSource);
		}

		public MITEBEX_MessageTemplate(string key, string title, MITEBEX_IDAL messageTemplateStylesSource)
			: base(title)
		{
			this._key = key;
			this.SetMessageTemplateStylesDataSource(messageTemplateStylesSource);
		}

		public MITEBEX_MessageTemplate(string key, string title, string body, MITEBEX_IDAL messageTemplateStylesSource)
			: base(title, body)
		{
			this._key = key;
			this.SetMessageTemplateStylesDataSource(messageTemplateStylesSource);
		}
		#endregion

		#region Interface MITEBEX_IXmlSerializable
		public override void SerializeIntoXmlNode(XmlNode parentNode)
		{
			#region Sentry
			#endregion

			base.SerializeIntoXmlNode(parentNode);

			SerializationProcessor.SerializeIntoXmlNode_String(parentNode, this._key,
				_keyTagName, MITEBEX_TypeSerializationMode.DontSerialize);
		}

		public override void FromXmlNode(XmlNode nodo)
		{
			#region Sentry
			if (nodo == null)
			{
				throw new MITEBEX_ArgumentNullException(
					754, "nodo", "Unable to deserialize because the given xml node is null");
			}
			#endregion

			base.FromXmlNode(nodo);
			// Only the key read is wrapped. A failure inside base.FromXmlNode propagates
			// unchanged, while a failure here becomes MITEBEX_DeserializationException with code
			// 1133. The current _key is passed as the fallback value.
			try
			{
				// Reading the code is optional to allow retro-compatibility
				this._key = SerializationProcessor.FromParentXmlNode<string>(nodo, this._key, _keyTagName);
			}
			catch (Exception ex)
			{
				throw new MITEBEX_DeserializationException(
					1133, "Unable to deserialize the message template", ex);
			}
		}

		public override string XmlNodeTagName
		{
			get { return "messageTemplate"; }
		}
		#endregion

		#region Others
		public override string ToString()
		{
			return this.GetType().Name + " (Key=" + this._key + "; Title=" + this._title + "; Body=" + this._body + ")";
		}

		/// <summary>
		/// Only the title is searched and changed; the body and the key are left as they are. For
		/// example, title "a-b-c" with txt "-" becomes "abc", and the count comes from
		/// NumberOfOccurrences. A null or empty txt returns 0 before the title is touched.
		/// </summary>
		public override int RemoveString(string txt)
		{
			if (string.IsNullOrEmpty(txt))
				return 0;

			int occurCounter = 0;

			// Title
			occurCounter += MITEBEX_Utils.NumberOfOccurrences(this._title, txt, true);
			this._title = this._title.Replace(txt, string.Empty);

			return occurCounter;
		}
		#endregion

		#region Private Functions
		/// <summary>
		/// Returns null when the body has no readable content. Otherwise it loads the XML stored
		/// under the body's code with the given identity and compiles it through
		/// MITEBEX_CompositeXslCompiledTransform. Initialize must run before CompiledTransform is
		/// read.
		/// </summary>
		public XslCompiledTransform GetStyleSheet(MITEBEX_IIdentityProfile identity)
		{
			if (!MITEBEX_Utils.HasReadableContent(this.Body))
				return null;

			// Retrieve the stylesheet identified by the body's key from datasource
			var ssheet = this._messageTemplateStylesSource.LoadData(new MITEBEX_StringCode(this.Body), identity);
			var compiler = new MITEBEX_CompositeXslCompiledTransform();
			compiler.Initialize(ssheet, identity);
			return compiler.CompiledTransform;
		}
		
		/// <summary>
		/// Parses xslContent and stores it under the body's code with AllowOverwrite, which is the
		/// same code GetStyleSheet reads. A later GetStyleSheet with an unchanged body therefore
		/// returns this stylesheet compiled.
		/// </summary>
		public void SetStyleSheet(string xslContent, MITEBEX_IIdentityProfile identity)
		{
			XmlNode ssheet = MITEBEX_UtilsXml.GetDOMFromString(xslContent);
			this._messageTemplateStylesSource.SaveData(ssheet,
				new MITEBEX_StringCode(this.Body), MITEBEX_DataSourceSaveMode.AllowOverwrite, identity);
		}

		private void SetMessageTemplateStylesDataSource(MITEBEX_IDAL messageTemplateStylesSource)
		{
			#region Sentry
			if (messageTemplateStylesSource == null)
			{
				throw new MITEBEX_ArgumentNullException(755, "messageTemplateStylesSource",
					"Cannot create a message template without a valid Message Template Styles Data Source");
			}
			#endregion

			this._messageTemplateStylesSource = messageTemplateStylesSource;
		}
		#endregion

		#region Protected Functions
		/// <summary>
		/// Both defaults are empty. With an empty body, GetStyleSheet returns null without
		/// contacting the data source.
		/// </summary>
		protected override string GetDefaultTitle()
		{
			return string.Empty;
		}

		protected override string GetDefaultBody()
		{
			return string.Empty;
		}
		#endregion
	}
	#endregion
}
