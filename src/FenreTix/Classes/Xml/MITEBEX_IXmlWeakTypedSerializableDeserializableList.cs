/*
 * Declares contracts only, with no behavior: a COM-visible generic list interface that adds bulk
 * adds, conversions, reordering and change events to IList<T>; two enums selecting how a type name
 * is written and how a data file is stored; a numeric text box interface with a bounded value; and
 * a Shell32 COM dispatch interface exposing read-only Name and Value.
 */
namespace FenreTix.Classes.Xml {
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface MITEBEX_IXmlWeakTypedSerializableDeserializableList<T> :
        System.Collections.Generic.IList<T>,
        System.Collections.Generic.ICollection<T>,
        System.Collections.Generic.IEnumerable<T>,
        System.Collections.IEnumerable,
        FenreTix.Classes.GenericInterfaces.MITEBEX_IFindAsArrayBySearchString<T>,
        FenreTix.Classes.GenericInterfaces.MITEBEX_Initialize<MITEBEX_IXmlWeakTypedSerializableDeserializableList<T>> {
        System.Data.DataSet GetAllDataSet();

        /// <summary>
        /// These are methods rather than properties, so each implementation reports its own rule on
        /// every call.
        /// </summary>
        bool AllowDuplicatedItems();

        bool AllowNullItems();

        bool CheckItemsValidityByReflectionInspection();

        T[] ToArray();

        string[] ToStringArray();

        System.Collections.Generic.List<T> ToList();

        void Add(T[] array);

        void Add(System.Collections.Generic.List<T> list);

        void Add(MITEBEX_IXmlWeakTypedSerializableDeserializableList<T> srcList);

        string GetInnerElementTagName();

        int MoveByStep(int index, int step);

        int MoveUp(int index);

        int MoveDown(int index);

        void Reverse();

        void Reverse(int index, int count);

        /// <summary>
        /// The six item events carry the affected item of type T.
        /// </summary>
        event System.EventHandler<Classes.Utils.MITEBEX_EventArgs<T>> Inserted;
        event System.EventHandler<Classes.Utils.MITEBEX_EventArgs<T>> Added;
        event System.EventHandler<Classes.Utils.MITEBEX_EventArgs<T>> AddedOrInserted;
        event System.EventHandler<Classes.Utils.MITEBEX_EventArgs<T>> Removed;
        event System.EventHandler<Classes.Utils.MITEBEX_EventArgs<T>> Cleared;
        event System.EventHandler<Classes.Utils.MITEBEX_EventArgs<T>> Changed;
        /// <summary>
        /// PreAssign and PostAssign carry an int rather than an item, so handlers receive an
        /// integer around an assignment instead of the value.
        /// </summary>
        event System.EventHandler<Classes.Utils.MITEBEX_EventArgs<int>> PreAssign;
        event System.EventHandler<Classes.Utils.MITEBEX_EventArgs<int>> PostAssign;
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public enum MITEBEX_TypeSerializationMode {
        /// <summary>
        /// The type value won't be serialized
        /// </summary>
        DontSerialize = 0,

        /// <summary>
        /// Members without initializers count up from DontSerialize = 0, so ClassName is 1,
        /// ClassFullName 2 and ClassAssemblyQualifiedName 3.
        /// </summary>
        ClassName,

        ClassFullName,

        ClassAssemblyQualifiedName
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    public enum MITEBEX_XmlDataFileType {
        /// <summary>
        /// PlainText = 0 is the value an unset field of this enum holds; Compressed is 1 and
        /// Encrypted is 2.
        /// </summary>
        PlainText = 0,
        Compressed,
        Encrypted
    }
}

namespace QuariNex.FenreTix.Classes.Controls {
    /// <summary>
    /// Names use global:: because inside QuariNex.FenreTix a bare FenreTix would resolve to
    /// QuariNex.FenreTix first.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface MITEBEX_INumericTextBox<T> : global::FenreTix.Classes.Controls.MITEBEX_ITextBox, global::FenreTix.Classes.DataSource.MITEBEX_ILoadFromFile, global::FenreTix.Classes.DataSource.MITEBEX_ILoadFromUrl, global::FenreTix.Classes.DataSource.MITEBEX_ISaveToFile, global::FenreTix.Classes.DataSource.MITEBEX_ISaveToUrl, System.Web.UI.ITextControl, global::FenreTix.Classes.GenericInterfaces.MITEBEX_IHasFriendlyName, global::FenreTix.Classes.GenericInterfaces.MITEBEX_IHasFriendlyName<string> {
        /// <summary>
        /// Nothing here constrains T, so no ordering between MinValue, MaxValue and Value is
        /// enforced by the interface.
        /// </summary>
        T MinValue {get; set;}

        T MaxValue { get; set; }

        T Value {get; set;}
    }
}

namespace Shell32 {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("4A3DF050-23BD-11D2-939F-00A0C91EEDBA"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), ComVisible(true)]
    public interface DFConstraint {
        /// <summary>
        /// Dispatch IDs must match the COM type library, so late-bound calls break if they change.
        /// </summary>
        [DispId(1610743808)]
        string Name {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743808)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(1610743809)]
        object Value {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743809)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }
}
