/*
 * Wraps a reflected method parameter and exposes its name, type name and description as read-only
 * properties, with Browsable and Description attributes for property-grid style display. A generic
 * subclass adds a settable Value of type T for holding an argument.
 */
using System.Reflection;
using System.ComponentModel;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.Reflection
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_ParameterDescriptor : MITEBEX_IHasName_Get, MITEBEX_IHasName_Get<string>, MITEBEX_IHasDescription_Get<string>
    {
        /// <summary>
        /// Rejects null with error code 3041, so PI is non-null for every later property read.
        /// </summary>
        public MITEBEX_ParameterDescriptor(ParameterInfo pi)
        {
            if (pi == null)
                throw new MITEBEX_ArgumentNullException(3041, "pi", "Cannot use a null parameter info");

            this.PI = pi;
        }

        [Browsable(false)]
        public ParameterInfo PI { get; private set; }

        [Browsable(true)]
        [Description("The name of the parameter")]
        public string Name
        {
            get
            {
                return this.PI.Name;
            }
        }

        [Browsable(true)]
        [Description("The type of the parameter")]
        public string TypeShortName
        {
            get
            {
                return this.PI.ParameterType.Name;
            }
        }

        [Browsable(true)]
        [Description("The description of the parameter")]
        public string Description
        {
            get
            {
                // Read through MITEBEX_UtilsReflection on each access rather than cached.
                return MITEBEX_UtilsReflection.GetDescription(this.PI);
            }
        }
    }

    /// <summary>
    /// Value is not read from the parameter info; it holds default(T) until assigned.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_ParameterDescriptorWithValue<T> : MITEBEX_ParameterDescriptor, MITEBEX_IHasValueGetSet<T>, MITEBEX_IHasValue<T>
    {
        public MITEBEX_ParameterDescriptorWithValue(ParameterInfo pi)
            : base(pi)
        {
        }

        public T Value { get; set; }
    }
}
