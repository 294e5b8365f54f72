using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Due.Utils;

namespace Due.Sys
{
	/// <summary>
	/// Descriptor for the application.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Due_ExecutingAssemblyDescriptor : Due_XmlSerializable, Due_IAssemblyDescriptor
	{
		#region Variables

		/// <summary>
		/// Stays null when built with the parameterless constructor; ApplicationAssembly then
		/// resolves the assembly on every read.
		/// </summary>
		private Assembly _applicationAssembly;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Due_ExecutingAssemblyDescriptor"/> class.
		/// </summary>
		public Due_ExecutingAssemblyDescriptor()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Due_ExecutingAssemblyDescriptor"/> class.
		/// </summary>
		/// <param name="assembly">The assembly to describe.</param>
		public Due_ExecutingAssemblyDescriptor(Assembly assembly)
		{
			// A null argument gives the same fallback as the parameterless constructor.
			this._applicationAssembly = assembly;
		}

		#endregion

		#region properties

		/// <summary>
		/// Gets or sets the assembly title.
		/// </summary>
		/// <value>The assembly title.</value>
		[XmlElement()]
		public virtual string AssemblyTitle {
			get {
				object[] attributes = ApplicationAssembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
				if (attributes.Length > 0) {
					AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
					// An empty title counts as missing, so the file name is used instead.
					if (titleAttribute.Title != "") {
						return titleAttribute.Title;
					}
				}
				// CodeBase is a URI, so the file name comes from its last segment without the
				// extension.
				return Path.GetFileNameWithoutExtension(ApplicationAssembly.GetName().CodeBase);
			}
			// Setters are empty so XmlSerializer accepts these read-only values; incoming XML
			// never changes the descriptor.
			set {
			}
		}

		/// <summary>
		/// Gets or sets the assembly version.
		/// </summary>
		/// <value>The assembly version.</value>
		[XmlElement()]
		public virtual string AssemblyVersion {
			get { return ApplicationAssembly.GetName().Version.ToString(); }
			set {
			}
		}

		/// <summary>
		/// Gets or sets the processor architecture.
		/// </summary>
		/// <value>The processor architecture.</value>
		[XmlElement()]
		public virtual ProcessorArchitecture AssemblyProcessorArchitecture {
			get { return ApplicationAssembly.GetName().ProcessorArchitecture; }
			set {
			}
		}

		/// <summary>
		/// Gets or sets the assembly description.
		/// </summary>
		/// <value>The assembly description.</value>
		[XmlElement()]
		public virtual string AssemblyDescription {
			get {
				string des = string.Empty;
				object[] attributes = ApplicationAssembly.GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), false);
				if (attributes.Length > 0) {
					des += ((AssemblyDescriptionAttribute)attributes[0]).Description;
				}

				// The blank-line separator is added only when a description exists, so the text
				// otherwise starts with the module list.
				if (Due_StringUtils.HasContent(des)) {
					des += Due_StringUtils.ReturnNewLine + Due_StringUtils.ReturnNewLine;
				}
				des += "MODULI CARICATI:" + Due_StringUtils.ReturnNewLine;

				// Lists every assembly loaded in the current domain at the moment of the read, so
				// the text changes as more modules load.
				Assembly[] ass = AppDomain.CurrentDomain.GetAssemblies();
				foreach (Assembly a in ass) {
					des += "- " + a.FullName + Due_StringUtils.ReturnNewLine;
				}

				des += Due_StringUtils.ReturnNewLine + "APP DOMAIN:" + Due_StringUtils.ReturnNewLine;
				try {
					PropertyInfo[] pInfo = typeof(AppDomain).GetProperties();
					for (int i = 0; i < pInfo.Length; i++) {
						// Per-property catch so one failing getter prints CANNOT INSPECT and the
						// remaining properties are still listed.
						try {
							des += "- " + pInfo[i].Name + " = " + pInfo[i].GetValue(AppDomain.CurrentDomain, null) + Due_StringUtils.ReturnNewLine;
						} catch {
							des += "- " + pInfo[i].Name + " = " + "CANNOT INSPECT" + Due_StringUtils.ReturnNewLine;
						}
					}
				} catch (Exception ex) {
					// An outer failure appends the exception text instead of throwing, so the
					// module list already built is still returned.
					des += ex.ToString();
				}

				return des;
			}
			set {
			}
		}

		/// <summary>
		/// Gets the application assembly.
		/// </summary>
		/// <value>The application assembly.</value>
		public Assembly ApplicationAssembly {
			get {
				// Checked on each access rather than cached, so the fallback is looked up again
				// every time.
				if (_applicationAssembly == null) {
					return Due_ReflectionUtils.GetApplicationAssembly();
				} else {
					return this._applicationAssembly;
				}
			}
		}

		/// <summary>
		/// Gets or sets the assembly product.
		/// </summary>
		/// <value>The assembly product.</value>
		[XmlElement()]
		public virtual string AssemblyProduct {
			get {
				object[] attributes = ApplicationAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
				if (attributes.Length == 0) {
					return "";
				}
				return ((AssemblyProductAttribute)attributes[0]).Product;
			}
			set {
			}
		}

		/// <summary>
		/// Gets or sets the assembly copyright.
		/// </summary>
		/// <value>The assembly copyright.</value>
		[XmlElement()]
		public virtual string AssemblyCopyright {
			get {
				object[] attributes = ApplicationAssembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
				if (attributes.Length == 0) {
					return "";
				}
				return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
			}
			set {
			}
		}

		/// <summary>
		/// Gets or sets the assembly company.
		/// </summary>
		/// <value>The assembly company.</value>
		[XmlElement()]
		public virtual string AssemblyCompany {
			get {
				object[] attributes = ApplicationAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
				if (attributes.Length == 0) {
					return "";
				}
				return ((AssemblyCompanyAttribute)attributes[0]).Company;
			}
			set {
			}
		}

		#endregion

		#region Interface Implementations

		#region IHasDescription

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description {
			get {
				// Serializes the whole descriptor, including the long diagnostic description, on
				// every read.
				return this.ToXml();
			}
		}

        #endregion

		#endregion
	}
}
