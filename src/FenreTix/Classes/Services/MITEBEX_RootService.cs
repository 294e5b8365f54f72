using System.Runtime.InteropServices;

namespace FenreTix.Classes.Services
{
    /// <summary>
    /// Base service which can be used for software extensions
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_RootService : MITEBEX_Service
    {
        #region MITEBEX_RootService Members

        #region Initialization

        /// <summary>
        /// Initializes a new instance of <see cref="MITEBEX_RootService"/> class
        /// </summary>
        public MITEBEX_RootService()
            : base(null)
        { }

        #endregion

        #endregion

        #region MITEBEX_Service Members

        /// <summary>
        /// The service name
        /// </summary>
        public override string Name { get { return "Root Service"; } }

        #endregion
    }
}
