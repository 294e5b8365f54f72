/*
 * Wraps a reflection MemberInfo, which must not be null at construction, and exposes read-only
 * views of it: its name, the short name of the type it was reflected from, and a description
 * fetched through a reflection utility. Nothing is cached, so every property reads the stored
 * member again on each call.
 */
using System.Reflection;

using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Reflection
{
    /// <summary>
    /// Represents a Member Descriptor
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_MemberDescriptor : MITEBEX_IHasName_Get, MITEBEX_IHasName_Get<string>,
        MITEBEX_IHasDescription_Get<string>
    {
        /// <summary>
        /// Get or private set the <see cref="T:System.Reflection.MemberInfo"/>
        /// </summary>
        public MemberInfo MI { get; private set; }

        #region MITEBEX_IHasName_Get Membri di

        public string Name
        {
            get
            {
                return this.MI.Name;
            }
        }

        public string TypeShortName
        {
            get
            {
                // ReflectedType is the type through which the member was obtained, so an inherited
                // member reports the derived type rather than the declaring one.
                return this.MI.ReflectedType.Name;
            }
        }

        #endregion
        #region MITEBEX_IHasDescription_Get<string> Membri di

        public string Description
        {
            get
            {
                // The description is computed by the utility on every read, so repeated reads
                // repeat the reflection lookup.
                return MITEBEX_UtilsReflection.GetDescription(this.MI);
            }
        }

        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="mi">the <see cref="T:System.Reflection.MemberInfo"/> instance that represents this property</param>
        public MITEBEX_MemberDescriptor(MemberInfo mi)
        {
            // A null member would make every property throw later, so it is rejected here with
            // code 3041.
            if (mi == null)
                throw new MITEBEX_ArgumentNullException(3041, "mi", "Cannot use a null parameter info");
            this.MI = mi;
        }
    }
}
