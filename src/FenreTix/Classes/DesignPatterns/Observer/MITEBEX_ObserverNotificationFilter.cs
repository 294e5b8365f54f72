/*
 * Wraps a regular expression that decides which observer notifications pass, and reads and writes
 * its pattern as XML under the regExFilter tag. Either constructor, FromXmlNode or Initialize sets
 * the pattern, and each one replaces the held Regex. Value gives back the pattern text, and
 * IsMatch, equality, hashing and ToString all work from that text. Two filters are equal when
 * their pattern strings are equal.
 */
using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.GenericInterfaces;

using System.Text.RegularExpressions;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Xml;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.DesignPatterns.Observer
{
  [ComVisible(true)]
  public sealed class MITEBEX_ObserverNotificationFilter: MITEBEX_XmlSerializableDeserializable, MITEBEX_IHasValue<String>, MITEBEX_IIsMatch<string>, MITEBEX_Initialize<string>
  {
    const string _regeexFilterTagName = "regExFilter";
    Regex _regeexFilter;
    public MITEBEX_ObserverNotificationFilter()
    {
      // An empty pattern matches every input, so a default filter lets all notifications through
      // until a pattern is loaded.
      _regeexFilter = new Regex(String.Empty);
    }

    public MITEBEX_ObserverNotificationFilter(string val)
    {
      _regeexFilter = new Regex(val.SafeCastToString());
    }

    /// <summary>
    /// Writes the base object's data first, then the pattern text as a child string element; any
    /// failure is wrapped with code 1100.
    /// </summary>
    public override void SerializeIntoXmlNode(System.Xml.XmlNode parentNode)
    {
      try
      {
        base.SerializeIntoXmlNode(parentNode);
        this.SerializationProcessor.SerializeIntoXmlNode_String(parentNode, this.Value, _regeexFilterTagName, MITEBEX_TypeSerializationMode.DontSerialize);
      }
      catch (System.Exception ex)
      {
        throw new MITEBEX_SerializationException(1100, "Unable to serialize the Notifications Subsystem", ex);
      }
    }

    public override void FromXmlNode(System.Xml.XmlNode nodo)
    {
      if (nodo == null)
      {
        throw new MITEBEX_ArgumentNullException(926, "nodo", "Unable to deserialize the Notification Rule because the given xml node is null");
      }

      try
      {
        String val = string.Empty;
        // Starts from an empty string and uses the value read from the regExFilter child as the
        // new pattern. An invalid pattern makes the Regex constructor throw, which surfaces as
        // code 1136.
        val = this.SerializationProcessor.FromParentXmlNode( nodo, val, _regeexFilterTagName);

        _regeexFilter = new Regex(val);
      }
      catch (Exception ex)
      {
        throw new MITEBEX_DeserializationException(1136, "Unable to deserialize the Notification Rule", ex);
      }
    }


    public string Value
    {
      // Regex.ToString returns the pattern text given to its constructor.
      get { return this._regeexFilter.ToString(); }
    }


    public Regex RegexValue
    {
      get { return this._regeexFilter; }
    }



    #region MITEBEX_IIsMatch<string> Membri di

    public bool IsMatch(string v)
    {
      // Regex.IsMatch throws on a null input string rather than returning false.
      return _regeexFilter.IsMatch(v);
    }

    #endregion

    #region MITEBEX_Initialize<string> Membri di

    public void Initialize(string value, MITEBEX_IIdentityProfile identity)
    {
      this._regeexFilter = new Regex(value);
    }

    #endregion

    public static bool operator !=(MITEBEX_ObserverNotificationFilter l1, MITEBEX_ObserverNotificationFilter l2)
    {
      return !(l1 == l2);
    }

    public static bool operator ==(MITEBEX_ObserverNotificationFilter l1, MITEBEX_ObserverNotificationFilter l2)
    {
      // Example: two separate filters built with "^err" are different references and neither is
      // null, but both Value strings are "^err", so the result is true. A filter compared with
      // null gives false.
      if (ReferenceEquals(l1, l2))
      {
        return true;
      }
      else if (ReferenceEquals(l1, null) || ReferenceEquals(l2, null))
      {
        return false;
      }
      else if(l1.Value == l2.Value)
      {
        return true;
      }

      return false;
    }


    public override bool Equals(object obj)
    {
      if(obj == null)
      {
        return false;
      }

      MITEBEX_ObserverNotificationFilter other = obj as MITEBEX_ObserverNotificationFilter;

      if(other != null)
      {
        return this.Value == other.Value;
      }

      return false;
    }

    public override string ToString()
    {
      return this.Value;
    }

    public override int GetHashCode()
    {
      return this.Value.SafeCastToString().GetHashCode();
    }
  }
}
