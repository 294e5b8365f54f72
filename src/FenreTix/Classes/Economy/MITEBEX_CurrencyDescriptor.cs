/*
 * Describes one currency: a symbol, an ISO symbol, a positive exchange value and a description,
 * which are written to and read from a "currency" XML element. The setters reject empty symbols
 * and non-positive exchange values, and FromXmlNode assigns through those setters, so
 * deserialization applies the same checks. Static helpers scan the system's specific cultures and
 * use each culture's RegionInfo to map a currency name, ISO code or symbol to region data. The
 * first matching region wins.
 */
using System;
using System.Xml;
using System.Globalization;
using System.Runtime.InteropServices;
using FenreTix.Classes.Xml;
using FenreTix.Classes.Utils;
using FenreTix.Classes.GenericInterfaces;

namespace FenreTix.Classes.Economy
{
	[ComVisible ( true )]
	public sealed class MITEBEX_CurrencyDescriptor : MITEBEX_XmlSerializableDeserializable, MITEBEX_IHasDescription<string>
	{
		/// <summary>
		/// A new instance reports 0 until Exchange is assigned, even though the setter would reject
		/// 0.
		/// </summary>
		private double _exchange = 0.0d;
		private string _symbol;
		private string _isoSymbol;

		public string Symbol
		{
			get
			{
				return _symbol;
			}
			set
			{
				if ( !MITEBEX_Utils.HasReadableContent ( value ) )
					throw new MITEBEX_ArgumentException ( 123346769780568L, "Cannot set an empty or null currency symbol" );
				_symbol = value;
			}
		}

		public string ISOSymbol
		{
			get
			{
				return _isoSymbol;
			}
			set
			{
				if ( !MITEBEX_Utils.HasReadableContent ( value ) )
					throw new MITEBEX_ArgumentException ( 834523548560L, "Cannot set an empty or null currency long symbol" );
				_isoSymbol = value;
			}
		}

		public double Exchange
		{
			get
			{
				return _exchange;
			}
			set
			{
				// For example, 0 and -1.5 throw, while 0.0001 is accepted.
				if ( value <= 0.0D )
					throw new MITEBEX_ArgumentException ( 7823534623476L, "Cannot set an exchange <=0 (" + value + ")" );

				_exchange = value;
			}
		}

		public string Description
		{
			get;
			set;
		}

		public override void SerializeIntoXmlNode ( XmlNode parentNode )
		{
			base.SerializeIntoXmlNode ( parentNode );
			// Elements are written in this order: exchange, longSymbol, symbol, description. The
			// ISO symbol goes under the name "longSymbol", which is the name FromXmlNode reads.
			this.SerializationProcessor.SerializeIntoXmlNode_Double ( parentNode, this.Exchange, "exchange", MITEBEX_TypeSerializationMode.DontSerialize );
			this.SerializationProcessor.SerializeIntoXmlNode_String ( parentNode, this.ISOSymbol, "longSymbol", MITEBEX_TypeSerializationMode.DontSerialize );
			this.SerializationProcessor.SerializeIntoXmlNode_String ( parentNode, this.Symbol, "symbol", MITEBEX_TypeSerializationMode.DontSerialize );
			this.SerializationProcessor.SerializeIntoXmlNode_String ( parentNode, this.Description, "description", MITEBEX_TypeSerializationMode.DontSerialize );
		}

		public override void FromXmlNode ( XmlNode nodo )
		{
			if ( null == nodo )
				throw new MITEBEX_ArgumentNullException ( 826L, "nodo", "Unable to deserialize because the given xml node is null" );
			// The fallback passed here is 0, which the Exchange setter rejects, so an exchange
			// value that comes back as 0 makes deserialization throw.
			Exchange = SerializationProcessor.FromParentXmlNode_Double ( nodo, "exchange", 0d );
			// The current values are passed as fallbacks for the symbols. Description falls back
			// to Symbol, which the line above has already updated.
			ISOSymbol = SerializationProcessor.FromParentXmlNode_String ( nodo, "longSymbol", ISOSymbol );
			Symbol = SerializationProcessor.FromParentXmlNode_String ( nodo, "symbol", Symbol );
			Description = SerializationProcessor.FromParentXmlNode_String ( nodo, "description", Symbol );
		}

		public override string XmlNodeTagName
		{
			get
			{
				return "currency";
			}
		}

		/// <summary>
		/// Returns the local currency symbol of the first region whose ISO code matches either
		/// input, or the given default.
		/// </summary>
		public static string FindCurrencySymbolByCurrencyDescription ( string currencyName, string currencyDescription, string defaultIfNullOrNotFound )
		{
			RegionInfo info = FindRegionInfoByCurrencyDescription ( currencyName, currencyDescription, null );
			if ( null == info )
				return defaultIfNullOrNotFound;
			return info.CurrencySymbol;
		}

		public static string FindCurrencyISOSymbolByCurrencyDescription ( string currencyName, string currencyDescription, string defaultIfNullOrNotFound )
		{
			RegionInfo info = FindRegionInfoByCurrencyDescription ( currencyName, currencyDescription, null );
			if ( null == info )
				return defaultIfNullOrNotFound;
			return info.ISOCurrencySymbol;
		}

		/// <summary>
		/// Each specific culture is turned into a RegionInfo. Its ISO code and both inputs are
		/// lowercased and stripped of dots before comparing, and a match on either the name or the
		/// description returns that region at once. For example, "E.U.R." becomes "eur" and matches
		/// "EUR". Several regions share that code, so the result is whichever comes first in the
		/// enumeration.
		/// </summary>
		public static RegionInfo FindRegionInfoByCurrencyDescription ( string currencyName, string currencyDescription, RegionInfo defaultIfNullOrNotFound )
		{
			CultureInfo [] cultures = CultureInfo.GetCultures ( CultureTypes.SpecificCultures );
			foreach ( CultureInfo ci in cultures )
			{
				if ( null != ci.NumberFormat )
				{
					if ( null != ci.NumberFormat.CurrencySymbol )
					{
						RegionInfo ri = new RegionInfo ( ci.Name );
						string isoCurrencySymbol = ri.ISOCurrencySymbol.ToLower ().Replace ( ".", "" );
						string curDesc = Utils.MITEBEX_Utils.SafeCastToString ( currencyDescription ).ToLower ().Replace ( ".", "" );
						string curName = Utils.MITEBEX_Utils.SafeCastToString ( currencyName ).ToLower ().Replace ( ".", "" );
						if ( isoCurrencySymbol == curDesc || isoCurrencySymbol == curName )
							return ri;
					}
				}
			}
			return defaultIfNullOrNotFound;
		}


		public static string FindCurrencyISOSymbolByCurrencySymbol ( string currencySymbol, string defaultIfNullOrNotFound )
		{
			RegionInfo info = FindRegionInfoByCurrencySymbol ( currencySymbol, null );
			if ( null == info )
				return defaultIfNullOrNotFound;
			return info.ISOCurrencySymbol;
		}

		/// <summary>
		/// Uses exact, case-sensitive string equality on RegionInfo.CurrencySymbol, with no
		/// normalization. A symbol shared by many regions, such as "$", returns the first one
		/// found.
		/// </summary>
		public static RegionInfo FindRegionInfoByCurrencySymbol ( string currencySymbol, RegionInfo defaultIfNullOrNotFound )
		{
			CultureInfo [] cultures = CultureInfo.GetCultures ( CultureTypes.SpecificCultures );
			foreach ( CultureInfo ci in cultures )
			{
				if ( null != ci.NumberFormat )
				{
					if ( null != ci.NumberFormat.CurrencySymbol )
					{
						RegionInfo ri = new RegionInfo ( ci.Name );
						if ( ri.CurrencySymbol == currencySymbol )
							return ri;
					}
				}
			}
			return defaultIfNullOrNotFound;
		}

	}
}
