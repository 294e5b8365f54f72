namespace FenbeLix.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenbeLix.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string AuthorizationMappings_AuthorizationActionValues
        {
            get
            {
                return ResourceManager.GetString("AuthorizationMappings_AuthorizationActionValues", resourceCulture);
            }
        }
        
        internal static string MITEBEX_BaseUserControl_AuthorizationException_Title
        {
            get
            {
                return ResourceManager.GetString("MITEBEX_BaseUserControl_AuthorizationException_Title", resourceCulture);
            }
        }

        internal static string MITEBEX_BaseUserControl_AuthorizationExceptionUIMessage
        {
            get
            {
                return ResourceManager.GetString("MITEBEX_BaseUserControl_AuthorizationExceptionUIMessage", resourceCulture);
            }
        }

        internal static string MITEBEX_BaseUserControl_AuthorizationExceptionUIMessageAnonymous
        {
            get
            {
                return ResourceManager.GetString("MITEBEX_BaseUserControl_AuthorizationExceptionUIMessageAnonymous", resourceCulture);
            }
        }

        internal static string MITEBEX_BaseUserControl_UnexpectedError_Title
        {
            get
            {
                return ResourceManager.GetString("MITEBEX_BaseUserControl_UnexpectedError_Title", resourceCulture);
            }
        }

        internal static string MITEBEX_BaseUserControl_UnexpectedErrorUIMessage
        {
            get
            {
                return ResourceManager.GetString("MITEBEX_BaseUserControl_UnexpectedErrorUIMessage", resourceCulture);
            }
        }

        internal static string MITEBEX_BaseUserControl_UnexpectedErrorUIMessageAnonymous
        {
            get
            {
                return ResourceManager.GetString("MITEBEX_BaseUserControl_UnexpectedErrorUIMessageAnonymous", resourceCulture);
            }
        }

        internal static string MITEBEX_LoginAndRoles_Roles
        {
            get
            {
                return ResourceManager.GetString("MITEBEX_LoginAndRoles_Roles", resourceCulture);
            }
        }
    }
}
