/*
 * Holds a list of events that serializes to XML under an events element. It tells its base list
 * that null and duplicate items are not allowed, and it creates a MITEBEX_Event for each item read
 * back from XML.
 */
using System;
using System.Xml;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using FenreTix.Classes.GenericInterfaces;
using FenreTix.Classes.Xml;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Security;
using FenreTix.Classes.Utils;


namespace FenreTix.Classes.Events
{
  [ComVisible(true)]
  public class MITEBEX_EventsList : MITEBEX_XmlSerializableDeserializableList<MITEBEX_IEvent>, MITEBEX_IEventsList
  {
    public MITEBEX_EventsList()
    {
    }


    #region Overridings
    public override string GetInnerElementTagName()
    {
      return "events";
    }

    public override string ToString()
    {
      string s = string.Empty;
      // Header line e.g. "MITEBEX_EventsList(3)", followed by one line per event.
      s += string.Format("{0}({1}){2}", this.GetType().Name, this.Count, System.Environment.NewLine);
      foreach (MITEBEX_IEvent e in this)
      {
        // Each event is rendered through its own ToString, one per line beneath the header.
        s += e+ System.Environment.NewLine;
      }
      return s;
    }
    #endregion

    
    
    public override bool AllowDuplicatedItems()
    {
      return false;
    }

    public override bool AllowNullItems()
    {
      return false;
    }

    protected override MITEBEX_IEvent GetNewItemInstance(XmlNode n)
    {
      // The node is not read here; every XML item starts as a new, empty MITEBEX_Event.
      return new MITEBEX_Event();
    }

    public override bool CheckItemsValidityByReflectionInspection()
    {
      // Reports false to the base list for the reflection-inspection validity check.
      return false;
    }
  }
}
