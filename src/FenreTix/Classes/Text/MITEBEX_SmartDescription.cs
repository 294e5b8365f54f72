/*
 * Wraps a named value and exposes its name, a description and the value itself, so the pair can be
 * shown as one string. Name and Description return empty text for a null value. Description takes
 * the first description interface the value implements, in a fixed order, and otherwise falls back
 * to the value's ToString.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;

namespace FenreTix.Classes.Text
{
    /// <summary>
    /// Questa classe  si occupa di rappresentare un super oggetto del tipo:
    /// T T.Name + T.Description
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MITEBEX_SmartDescription<T> : MITEBEX_IHasName_Get, MITEBEX_IHasName_Get<string>, MITEBEX_IHasDescription_Get<string>, MITEBEX_IHasValue<T>
        where T : MITEBEX_IHasName_Get
    {
        private T _value;

        public MITEBEX_SmartDescription(T value) {
            this._value = value;
        }

        #region MITEBEX_IHasName Membri di

        public string Name {
            get {
                if (_value == null) {
                    return string.Empty;
                }

                return _value.Name;
            }            
        }

        #endregion

        #region MITEBEX_IHasDescription Membri di

        public string Description {
            get { 
                if (_value == null) {
                    return string.Empty;
                }

                // The checks run in this order and the first match wins, so a value implementing
                // several description interfaces reports through the generic read-only one.
                if (_value is MITEBEX_IHasDescription_Get<string>) {
                    return ((MITEBEX_IHasDescription_Get<string>)_value).Description;
                }                

                if (_value is MITEBEX_IHasDescription) {
                    return ((MITEBEX_IHasDescription)_value).Description;
                }
                if (_value is MITEBEX_IHasDescription<string>) {
                    return ((MITEBEX_IHasDescription<string>)_value).Description;
                }
                // With no description interface, the value's own ToString is used: a value named
                // "A" whose ToString also returns "A" prints as "A A".
                return _value.ToString();
            }            
        }

        #endregion

        #region MITEBEX_IHasValue<T> Membri di

        public T Value {
            get { return _value; }            
        }

        #endregion

        public override string ToString() {
            // A null value yields a single space, since both parts are empty.
            return this.Name + " " + this.Description;
        }
    }
}
