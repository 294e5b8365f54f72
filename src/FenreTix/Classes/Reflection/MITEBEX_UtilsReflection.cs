/*
 * Static reflection helpers built around one compatibility test, IsTypeDerivedFromType: a type
 * matches a target when it is the same type, a subclass, or implements an interface with the same
 * FullName. The instance checks and the assembly scan (folder, then files, then one file, then one
 * assembly) reduce to that test, and each scan layer wraps failures in
 * MITEBEX_ReflectionException, so errors arrive nested once per layer. Member descriptions come
 * from the declaring assembly's resources, then DescriptionAttribute, then the member name, and
 * the enum list and index helpers build on them. The only shared state is the logger.
 */
namespace FenreTix.Classes.Reflection
{
    #region using directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Resources;
    //
    using FenreTix.Classes.Utils;
    using System.Reflection;
    using System.Linq;
    using log4net;
    using System.ComponentModel;

    #endregion using directives

    [System.Runtime.InteropServices.ComVisible(true)]
    public static class MITEBEX_UtilsReflection
    {
        #region fields

        /// <summary>
        /// Written to only when a resource lookup in GetDescription(MemberInfo) throws, just before
        /// it falls back to attributes.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_UtilsReflection));

        #endregion fields

        #region methods

        /// <summary>
        /// Tests the object's runtime type against each entry in order and stops at the first hit;
        /// a null object, a null sequence or an empty one give false, and a null entry simply fails
        /// its own test.
        /// </summary>
        public static bool IsInstanceDerivedFromAtLeastOneOfTypes(object obj, IEnumerable<Type> types)
        {
            if (obj == null)
            {
                return false;
            }
            if (types == null)
            {
                return false;
            }
            Type t = obj.GetType();
            foreach (var item in types)
            {
                if (IsTypeDerivedFromType(t, item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the runtime type, not the declared one: an object variable holding a string, tested
        /// against IComparable, returns true through the interface branch.
        /// </summary>
        public static bool IsInstanceDerivedFromType(object istanza, Type tipo)
        {
            if (istanza == null)
            {
                return false;
            }
            if (tipo == null)
            {
                return false;
            }
            Type t = istanza.GetType();
            return IsTypeDerivedFromType(t, tipo);
        }

        /// <summary>
        /// Checks run from identity to subclass to interface; a null on either side gives false
        /// rather than throwing.
        /// </summary>
        public static bool IsTypeDerivedFromType(Type tipoFiglio, Type tipoPadre)
        {
            if (tipoFiglio == null)
            {
                return false;
            }
            if (tipoPadre == null)
            {
                return false;
            }
            // caso di tipi uguali
            if (tipoFiglio == tipoPadre)
            {
                // Identity counts as derivation, so a type always matches itself.
                return true;
            }
            // caso di inheritance da un type;
            if (tipoFiglio.IsSubclassOf(tipoPadre) == true)
            {
                // Reached through the base-class chain; IsSubclassOf is false for implemented
                // interfaces, hence the name-based test that follows.
                return true;
            }
            // caso di inheritance da un interface
            if (typeInheritsFromInterface(tipoFiglio, tipoPadre.FullName) == true)
            {
                // Interfaces match by FullName, not by Type identity: typeof(List<int>) against
                // typeof(System.Collections.IList) succeeds because one of List<int>'s interfaces
                // has that FullName, and same-named interfaces from two different assemblies would
                // match as well.
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null type or a null interface gives false; otherwise the test is by FullName through
        /// the string overload.
        /// </summary>
        public static bool typeInheritsFromInterface(Type t, Type interfaceType)
        {
            if (t == null)
            {
                return false;
            }
            if (interfaceType == null)
            {
                return false;
            }
            return typeInheritsFromInterface(t, interfaceType.FullName);
        }

        /// <summary>
        /// A null type or an empty name gives false here, because getInterfaceFromType returns null
        /// for both.
        /// </summary>
        public static bool typeInheritsFromInterface(Type t, String interfaceFullName)
        {
            Type trovato = getInterfaceFromType(t, interfaceFullName);
            if (trovato == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public static Type getInterfaceFromType(Type t, String interfaceFullName)
        {
            if (t == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(interfaceFullName) == true)
            {
                return null;
            }
            // GetInterfaces includes interfaces inherited from base classes and from other
            // interfaces, but not t itself when t is an interface; the name comparison is exact
            // and case-sensitive.
            Type[] tipi = t.GetInterfaces();
            foreach (Type ii in tipi)
            {
                if (ii.FullName == interfaceFullName)
                {
                    return ii;
                }
            }
            // Null when no implemented interface carries that name.
            return null;
        }

        /// <summary>
        /// Whenever the passed tt is an interface all the properties of all inherited interfaces are retrieved;
        /// whenever the passed tt is a standard class the properties are retrieved as normal.
        /// </summary>
        /// <returns></returns>
        public static PropertyInfo[] GetProperties(Type tt)
        {
            if (tt == null)
            {
                throw new MITEBEX_ArgumentNullException(1204, "tt", "Cannot get the list of properties for a null type");
            }
            if (tt.IsInterface == true)
            {
                // Type.GetProperties on an interface lists only what that interface declares, so
                // tt is merged with every interface it extends; tt goes first, so its own property
                // wins over an inherited one with the same name, type and accessors.
                Type[] inheritedInterfaces = tt.GetInterfaces();
                List<Type> allInterfaces = new List<Type>();
                allInterfaces.Add(tt);
                allInterfaces.AddRange(inheritedInterfaces);
                return GetInterfacesProperties(allInterfaces).ToArray();
            }
            else
            {
                // Classes already expose inherited public instance properties, so no merging is
                // needed here.
                return tt.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            }
        }

        /// <summary>
        /// Collects properties in the order the interfaces are given and skips one when an already
        /// collected property matches it; an empty sequence yields an empty list.
        /// </summary>
        public static List<PropertyInfo> GetInterfacesProperties(IEnumerable<Type> interfaces)
        {
            List<PropertyInfo> props = new List<PropertyInfo>();
            foreach (Type tt in interfaces)
            {
                PropertyInfo[] interfaceProperties = tt.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                foreach (PropertyInfo item in interfaceProperties)
                {
                    bool found = false;
                    foreach (PropertyInfo collected in props)
                    {
                        // Example: IA.Id (int, get) followed by IB.Id (int, get) keeps only IA.Id,
                        // while an IB.Id with get and set differs in CanWrite and is kept as a
                        // second Id entry.
                        if (collected.PropertyType == item.PropertyType && collected.Name == item.Name && collected.CanRead == item.CanRead && collected.CanWrite == item.CanWrite)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found == false)
                    {
                        props.Add(item);
                    }
                }
            }
            return props;
        }

        #region assembly sniffer

        /// <summary>
        /// Only "*.dll" files in the folder itself are scanned, not subfolders. The first
        /// implementor found ends the search. A missing folder or a load failure in any file is
        /// wrapped in MITEBEX_ReflectionException.
        /// </summary>
        public static Type FindImplementorClassInAssemblyFolder(string folderName, Type baseClassType)
        {
            try
            {
                DirectoryInfo di = new DirectoryInfo(folderName);
                FileInfo[] files = di.GetFiles("*.dll");
                return FindImplementorClassInFilesList(files, baseClassType);
            }
            catch (Exception exc)
            {
                // Every inner layer wraps as well, so a type-load failure during a folder scan
                // reaches the caller four exceptions deep; Describe joins their messages.
                throw new MITEBEX_ReflectionException("Unable to find a implementor implementor in the given folder name: " + folderName, exc);
            }
        }

        public static Type FindImplementorClassInFilesList(FileInfo[] files, Type baseClassType)
        {
            try
            {
                // Files are tried in array order and the first non-null result wins; there is no
                // per-file catch, so one unloadable file ends the whole search with an exception
                // even when a later file holds an implementor.
                foreach (FileInfo fi in files)
                {
                    Type immaginePluginTipoTrovato = FindImplementorClassInFile(fi, baseClassType);
                    if (immaginePluginTipoTrovato != null)
                    {
                        return immaginePluginTipoTrovato;
                    }
                }
                // Null means no file held a compatible type.
                return null;
            }
            catch (Exception exc)
            {
                throw new MITEBEX_ReflectionException("Unable to find a implementor implementor in the given files list", exc);
            }
        }

        public static Type FindImplementorClassInFile(FileInfo fi, Type baseClassType)
        {
            return FindImplementorClassInFile(fi.FullName, baseClassType);
        }

        public static Type FindImplementorClassInFile(string fileName, Type baseClassType)
        {
            try
            {
                // The file is loaded with Assembly.LoadFrom before its types are searched; a file
                // that is not a managed assembly throws here and is wrapped.
                Assembly asm = Assembly.LoadFrom(fileName);
                return FindImplementorClassInAssembly(asm, baseClassType);
            }
            catch (Exception exc)
            {
                throw new MITEBEX_ReflectionException("Unable to find a implementor implementor in the give file: " + fileName, exc);
            }
        }

        public static Type FindImplementorClassInAssembly(Assembly appoAss, Type baseClassType)
        {
            try
            {
                // GetTypes throws if any type in the assembly cannot be loaded, and that failure
                // surfaces here as MITEBEX_ReflectionException.
                Type[] allTypes = appoAss.GetTypes();
                // Returns the first type in GetTypes order that passes IsTypeDerivedFromType;
                // because identity counts, baseClassType itself is returned when this assembly
                // defines it, and abstract classes or interfaces deriving from it qualify too.
                foreach (Type t in allTypes)
                {
                    if (IsTypeDerivedFromType(t, baseClassType))
                    {
                        return t;
                    }
                }
                // A null baseClassType matches nothing, so the result is null.
                return null;
            }
            catch (Exception exc)
            {
                throw new MITEBEX_ReflectionException("Unable to find a implementor implementor in the given Assembly: " + appoAss.FullName, exc);
            }
        }

        #endregion assembly sniffer

        /// <summary>
        /// returns a list of constructors of the first type which have the same signature
        /// of the constructors of the second type which are ALLOWED by the passed flags in parameter bf
        /// Default value for bf is <code>BindingFlags.Instance | BindingFlags.Public</code>
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        public static List<KeyValuePair<ConstructorInfo, ConstructorInfo>> FindIdenticalConstructors(Type t1, Type t2)
        {
            return FindIdenticalConstructors(t1, t2, BindingFlags.Instance | BindingFlags.Public);
        }

        /// <summary>
        /// returns a list of constructors of the first type which have the same signature of the given bind flags
        /// of the constructors of the second type which are ALLOWED by the passed flags in parameter bf
        /// Default value for bf is <code>BindingFlags.Instance | BindingFlags.Public</code>
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        public static List<KeyValuePair<ConstructorInfo, ConstructorInfo>> FindIdenticalConstructors(Type t1, Type t2, BindingFlags bf)
        {
            if (t1 == null)
            {
                throw new MITEBEX_ArgumentNullException(747, "t1", "Unable to compare constructors of null type references");
            }
            if (t2 == null)
            {
                throw new MITEBEX_ArgumentNullException(748, "t2", "Unable to compare constructors of null type references");
            }
            var identicalTwos = new List<KeyValuePair<ConstructorInfo, ConstructorInfo>>();
            // Both lists use the same flags; with the default Instance|Public, static and
            // non-public constructors are left out on both sides.
            ConstructorInfo[] ci1 = t1.GetConstructors(bf);
            ConstructorInfo[] ci2 = t2.GetConstructors(bf);
            foreach (ConstructorInfo c1 in ci1)
            {
                // Every constructor of t1 is compared with every one of t2; since constructors
                // within one type differ in parameter types, each c1 pairs with at most one c2.
                foreach (ConstructorInfo c2 in ci2)
                {
                    // constructor taken into consideration
                    ParameterInfo[] args1 = c1.GetParameters();
                    ParameterInfo[] args2 = c2.GetParameters();
                    // Lengths are compared first; two parameterless constructors match with no
                    // loop iterations, so two classes with only default public constructors give
                    // one pair.
                    if (args1.Length == args2.Length)
                    {
                        bool equal = true;

                        for (int i = 0; i < args1.Length; i++)
                        {
                            ParameterInfo arg1 = args1[i];
                            ParameterInfo arg2 = args2[i];
                            Type arg1t = arg1.ParameterType;
                            Type arg2t = arg2.ParameterType;
                            // there is a problem: I should only
                            //    check if arg2t is a subtype of arg1t!
                            //    or I should check if arg1t and arg2t are
                            //    related? (for example, if arg1t is a subclass
                            //    of arg2t and in case that it is, the constructor
                            //    should be kept)
                            if (arg1t.Equals(arg2t) == false)
                            {
                                // Types must be exactly equal: an object parameter on t1 does not
                                // match a string parameter at the same position on t2, and
                                // parameter names are never compared.
                                equal = false;
                                break;
                            }
                        }
                        if (equal == true)
                        {
                            KeyValuePair<ConstructorInfo, ConstructorInfo> pair = new KeyValuePair<ConstructorInfo, ConstructorInfo>(c1, c2);
                            identicalTwos.Add(pair);
                        }
                    }
                }
            }
            // An empty list when no signature is shared.
            return identicalTwos;
        }

        /// <summary>
        /// returns true if the two given type have the same constructors;
        /// default values for the binding flags are <code>BindingFlags.Instance | BindingFlags.Public</code>
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        public static bool TypesHasIdenticalConstructors(Type t1, Type t2)
        {
            return TypesHasIdenticalConstructors(t1, t2, BindingFlags.Instance | BindingFlags.Public);
        }

        /// <summary>
        /// returns true if the two given type have the same constructors respectin the passed binding flags;
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        public static bool TypesHasIdenticalConstructors(Type t1, Type t2, BindingFlags bf)
        {
            // True as soon as one signature is shared, not only when all constructors match: t1
            // with (int) and (string) against t2 with only (int) gives true.
            var identicalTwos = FindIdenticalConstructors(t1, t2, bf);
            if (identicalTwos.Count <= 0)
            {
                return false;
            }
            return true;
        }

        public static String GetDescription(Enum value)
        {
            FieldInfo fi = GetEnumField(value);
            return GetDescription(fi);
        }

        public static FieldInfo GetEnumField(Enum value)
        {
            Type type = value.GetType();
            // ToString yields the member name for a defined value, so GetField finds the public
            // static field that carries the attributes; for an undefined value such as (Color)42
            // the name is "42" and GetField returns null.
            String name = value.ToString();
            return type.GetField(name);
        }

        public static String GetResourcesRoot(Assembly asm)
        {
            if (asm == null)
            {
                return null;
            }
            // Only the assembly's simple name is used: an assembly named FenreTix gives the base
            // name "FenreTix.Resources", and a null assembly gives null.
            return String.Format("{0}.Resources", asm.GetName().Name);
        }

        public static String GetDescription(MemberInfo fi)
        {
            try
            {
                // The resource key is "DeclaringType_Member", for example "Color_Red". A missing
                // key, or a failed resource lookup, falls back to the DescriptionAttribute below.
                Assembly asm = fi.DeclaringType.Assembly;
                // A new ResourceManager is built on every call, with nothing cached between calls.
                ResourceManager rm = new ResourceManager(GetResourcesRoot(asm), asm);
                string resourceKey = String.Format("{0}_{1}", fi.DeclaringType.Name, fi.Name);
                // No culture is passed, so the lookup follows the current thread's UI culture with
                // the usual fallback to neutral resources.
                string resourceText = rm.GetString(resourceKey);
                if (resourceText != null)
                    return resourceText;
            }
            catch (Exception exc)
            {
                // A missing resource set makes GetString throw MissingManifestResourceException;
                // it is logged as a warning and not rethrown.
                MITEBEX_UtilsReflection._log.Warn(exc);
            }
            // inherit is false, so only attributes placed on this member itself count, and the
            // first one supplies the text.
            DescriptionAttribute[] dds = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (dds.Length > 0)
            {
                return dds[0].Description;
            }
            else
            {
                // The member's own name is the last fallback, so a member that exists always gets
                // some text.
                return fi.Name;
            }
        }

        public static String GetDescription(ParameterInfo fi)
        {
            // Parameters skip the resource lookup: DescriptionAttribute first, then the parameter
            // name.
            DescriptionAttribute[] dds = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (dds.Length > 0)
            {
                return dds[0].Description;
            }
            else
            {
                return fi.Name;
            }
        }

        public static T GetAttribute<T>(ParameterInfo fi) where T : System.Attribute
        {
            // Only attributes declared directly on the parameter count; with none, null is
            // returned.
            T[] attributes = (T[])fi.GetCustomAttributes(typeof(T), false);
            if (attributes.Length <= 0)
            {
                return default(T);
            }
            return attributes[0];
        }

        public static T GetAttribute<T>(MemberInfo fi) where T : System.Attribute
        {
            // Same rule as the ParameterInfo overload: the first T declared directly on the
            // member, else null.
            T[] attributes = (T[])fi.GetCustomAttributes(typeof(T), false);
            if (attributes.Length <= 0)
            {
                return default(T);
            }
            return attributes[0];
        }

        public static T[] GetAttributes<T>(MemberInfo fi) where T : System.Attribute
        {
            // Every T attribute declared directly on the member, or an empty array when there are
            // none.
            return (T[])fi.GetCustomAttributes(typeof(T), false);
        }

        public static void CopyPropertiesTo(object src, object dst)
        {
            if (src == null)
            {
                throw new MITEBEX_ArgumentNullException(50353567333, "src", "Cannot copy properties from a null source");
            }
            if (dst == null)
            {
                throw new MITEBEX_ArgumentNullException(93245853421, "dst", "Cannot copy properties to a null source");
            }

            // Runtime types are used, so properties that exist only on a derived class are copied
            // too; these types are never interfaces, so GetProperties takes its class path.
            PropertyInfo[] srcProperties = GetProperties(src.GetType());
            PropertyInfo[] dstProperties = GetProperties(dst.GetType());

            foreach (PropertyInfo srcProperty in srcProperties)
            {
                foreach (PropertyInfo dstProperty in dstProperties)
                {
                    // A property copies only when names and types match exactly, the source is
                    // readable and the destination writable; the objects need not share a type,
                    // e.g. A.Name (string) copies into B.Name (string) but A.Id (int) is skipped
                    // for B.Id (long), and a reference-type value ends up shared by both objects.
                    if (srcProperty.Name == dstProperty.Name && srcProperty.PropertyType == dstProperty.PropertyType && srcProperty.CanRead == true && dstProperty.CanWrite == true)
                    {
                        dstProperty.SetValue(dst, srcProperty.GetValue(src, null), null);
                    }
                }
            }
        }

        public static String Describe(Exception exc)
        {
            if (exc == null)
            {
                return String.Empty;
            }
            // Messages go from outermost to innermost, one per line: a wrapper "X" around an inner
            // "Y" gives "X", a newline, then "Y"; a null exception gives an empty string.
            String s = exc.Message;
            if (exc.InnerException != null)
            {
                s += Environment.NewLine + Describe(exc.InnerException);
            }
            return s;
        }

        public static int GetEnumValueIndex<T>(T value)
            where T : new()
        {
            Type type = typeof(T);
            // The new() constraint lets enums through at compile time, so this runtime check
            // rejects other types; T's base type must be System.Enum itself.
            if (type.BaseType != typeof(Enum))
            {
                throw new ArgumentException("Type T must inherit from System.Enum.");
            }

            SortedList<String, String> dataSource = GetEnumDataSource<T>();
            String[] values = Enum.GetNames(type);
            int index = 0;
            // The index is the position in the list sorted by description, not declaration order
            // or numeric value: for Color { Red, Blue } described as "Rosso" and "Blu", Blue is 0
            // and Red is 1.
            foreach (var item in dataSource)
            {
                // The string that MITEBEX_Utils.SafeCastToString returns for value is compared
                // with each member name; -1 results when nothing matches.
                if (MITEBEX_Utils.SafeCastToString(value) == item.Value)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        public static SortedList<String, String> GetEnumDataSource<T>()
            where T : new()
        {
            Type type = typeof(T);
            if (type.BaseType != typeof(Enum))
            {
                throw new ArgumentException("Type T must inherit from System.Enum.");
            }

            SortedList<String, String> dataSource = new SortedList<String, String>();
            String[] values = Enum.GetNames(type);
            foreach (String s in values)
            {
                // Each name is parsed back to its value so GetDescription tries resources, then
                // DescriptionAttribute, then the name.
                String description = MITEBEX_UtilsReflection.GetDescription((Enum)Enum.Parse(type, s));
                // Keys are descriptions and values are member names, kept sorted by description
                // with the default string comparer; two members with the same description make Add
                // throw ArgumentException.
                dataSource.Add(description, s);
            }
            return dataSource;
        }

        #endregion methods
    }
}
