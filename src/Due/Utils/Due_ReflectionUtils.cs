using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;

namespace Due.Utils
{
    [ComVisible(true)]
    public static class Due_ReflectionUtils
    {
        /// <summary>
        /// Converts <paramref name="value"/> to T (enums by name or number, bool also from "1"/"0");
        /// null or a value that does not convert gives <paramref name="defaultValue"/>.
        /// </summary>
        public static T ExecuteConvert<T>(object value, T defaultValue)
        {
            if (value == null || value is DBNull) return defaultValue;
            if (value is T) return (T)value;
            try
            {
                Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                string text = value as string;
                if (text != null)
                {
                    text = text.Trim();
                    if (target == typeof(bool) && (text == "1" || text == "0"))
                        return (T)(object)(text == "1");
                    if (target.IsEnum)
                        return (T)Enum.Parse(target, text, true);
                    TypeConverter converter = TypeDescriptor.GetConverter(target);
                    if (converter.CanConvertFrom(typeof(string)))
                        return (T)converter.ConvertFromInvariantString(text);
                }
                if (target.IsEnum)
                    return (T)Enum.ToObject(target, value);
                return (T)Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Under ASP.NET, where there is no entry assembly, the web application's assembly (the base type
        /// of its application instance); elsewhere the entry assembly, or this assembly when there is none.
        /// </summary>
        public static Assembly GetApplicationAssembly()
        {
            if (HttpContext.Current != null && HttpContext.Current.ApplicationInstance != null)
                return HttpContext.Current.ApplicationInstance.GetType().BaseType.Assembly;
            return Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
        }

        /// <summary>
        /// Type and message of the exception and of each inner exception.
        /// </summary>
        public static string GetExtendedDescription(Exception exception)
        {
            StringBuilder sb = new StringBuilder();
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                if (sb.Length > 0) sb.Append(Due_StringUtils.ReturnNewLine + " ---> ");
                sb.Append(e.GetType().FullName + ": " + e.Message);
            }
            return sb.ToString();
        }
    }
}
