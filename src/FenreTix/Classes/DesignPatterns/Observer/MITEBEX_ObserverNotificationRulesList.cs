/*
 * Holds observer notification rules as an XML-backed list whose items use the element name
 * "notificationRule". Null and duplicate items are not allowed, and no reflection-based validity
 * check is requested. Three lookups scan the list in order and return a new array of matches,
 * which is empty when nothing matches.
 */
using System.Xml;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FenreTix.Classes.Xml;
using FenreTix.Classes.Codes;

namespace FenreTix.Classes.DesignPatterns.Observer
{
	[ComVisible ( true )]
	public class MITEBEX_ObserverNotificationRulesList : MITEBEX_XmlSerializableDeserializableList<MITEBEX_ObserverNotificationRule>
	{
		public MITEBEX_ObserverNotificationRulesList ()
			: base ()
		{
			;
		}

		/// <summary>
		/// The node argument is not read; each XML element yields a new, default-constructed rule.
		/// </summary>
		protected override MITEBEX_ObserverNotificationRule GetNewItemInstance ( XmlNode n )
		{
			return new MITEBEX_ObserverNotificationRule ();
		}

		public override bool AllowDuplicatedItems ()
		{
			return false;
		}

		public override bool AllowNullItems ()
		{
			return false;
		}

		public override string GetInnerElementTagName ()
		{
			return "notificationRule";
		}

		public override bool CheckItemsValidityByReflectionInspection ()
		{
			return false;
		}

		/// <summary>
		/// Compares the code values, so an equal but distinct key matches.
		/// </summary>
		public MITEBEX_ObserverNotificationRule [] GetBySourceTarget ( MITEBEX_ICode key )
		{
			List<MITEBEX_ObserverNotificationRule> items = new List<MITEBEX_ObserverNotificationRule> ();
			foreach ( MITEBEX_ObserverNotificationRule it in this )
			{
				if ( it.SourceTarget.Code.Value == key.Value )
					items.Add ( it );
			}
			return items.ToArray ();
		}

		/// <summary>
		/// Matches by code Value, the same way as GetBySourceTarget. A null key throws
		/// NullReferenceException as soon as the first rule is compared, but not when the list is
		/// empty.
		/// </summary>
		public MITEBEX_ObserverNotificationRule [] GetByDestinationTarget ( MITEBEX_ICode key )
		{
			List<MITEBEX_ObserverNotificationRule> items = new List<MITEBEX_ObserverNotificationRule> ();
			foreach ( MITEBEX_ObserverNotificationRule it in this )
			{
				if ( it.DestinationTarget.Code.Value == key.Value )
					items.Add ( it );
			}
			return items.ToArray ();
		}

		/// <summary>
		/// Each rule's own Filter decides whether the given string matches, so one string can match
		/// several rules; they are returned in list order.
		/// </summary>
		public MITEBEX_ObserverNotificationRule [] GetByFilter ( string filter )
		{
			List<MITEBEX_ObserverNotificationRule> items = new List<MITEBEX_ObserverNotificationRule> ();
			foreach ( MITEBEX_ObserverNotificationRule it in this )
			{
				if ( it.Filter.IsMatch ( filter ) )
					items.Add ( it );
			}
			return items.ToArray ();
		}
	}
}
