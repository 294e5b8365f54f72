using System.Runtime.InteropServices;
using FenreTix.Classes.Services;

namespace FenreTix.Classes.Web
{
    /// <summary>
    /// The service that tells where the application lives; file stores resolve relative
    /// repositories against <see cref="ApplicationFolderPath"/>
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_ApplicationLocationDescriptor : MITEBEX_Service, MITEBEX_IApplicationLocationDescriptor
    {
        public MITEBEX_ApplicationLocationDescriptor(MITEBEX_IService parent, string applicationFolderPath)
            : base(parent)
        {
            ApplicationFolderPath = applicationFolderPath;
        }

        public override string Name
        {
            get { return "Application location descriptor"; }
        }

        public string ApplicationFolderPath { get; set; }
    }
}
