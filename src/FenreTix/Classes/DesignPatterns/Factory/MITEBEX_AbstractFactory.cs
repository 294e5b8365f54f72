/*
 * Builds objects from code keys in three steps that subclasses supply: map the key to a type,
 * create an instance of that type for an identity, then initialize it. GetItem runs these steps in
 * that order and rethrows any failure in them as a MITEBEX_Exception that wraps the cause.
 * MITEBEX_AbstractFactory fixes the product to MITEBEX_IFactoryGeneratedObject and makes every
 * subclass declare a non-empty SupportedBasicTypes array while it is being constructed.
 * CanGenerateInstancesOfType and CanGenerateInstancesOfKey use that array to report whether a type
 * or key can be served.
 */
using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Reflection;
using FenreTix.Classes.Security;

namespace FenreTix.Classes.DesignPatterns.Factory
{
	[ComVisible ( true )]
	public abstract class MITEBEX_GenericAbstractFactory<T> : MITEBEX_IGenericAbstractFactory<T>
	{
		public MITEBEX_IDAL Source
		{
			get;
			protected set;
		}

		protected MITEBEX_GenericAbstractFactory ( MITEBEX_IDAL ds )
		{
			Source = ds;
		}

		/// <summary>
		/// A null key throws before the try block, so it reaches the caller unwrapped; any
		/// exception from the three steps becomes error 937, with the original as its inner
		/// exception.
		/// </summary>
		public T GetItem ( MITEBEX_ICode key, MITEBEX_IIdentityProfile identity )
		{
			if ( null == key )
				throw new MITEBEX_ArgumentNullException ( 936L, "key", "The given key is empty or null !" );

			try
			{
				Type t = GetRequestedObjectTypeFromKey ( key );
				T o = GetNewItemInstanceFromType ( t, identity );
				// Initialization comes after construction, so the key, the data source and the
				// identity are applied to an instance that already exists.
				InitializeItem ( key, o, identity );
				return o;
			}
			catch ( Exception ex )
			{
				throw new MITEBEX_Exception ( 937L, string.Format ( "Unable to load the requested item ({0}), an exception occourred.", key ), ex );
			}
		}

		protected abstract void InitializeItem ( MITEBEX_ICode key, T o, MITEBEX_IIdentityProfile identity );
		public abstract T GetNewItemInstanceFromType ( Type itemType, MITEBEX_IIdentityProfile identity );
		public abstract Type GetRequestedObjectTypeFromKey ( MITEBEX_ICode key );

		public override string ToString ()
		{
			return "Generico Abstract factory";
		}
	}

	[ComVisible ( true )]
	public abstract class MITEBEX_AbstractFactory : MITEBEX_GenericAbstractFactory<MITEBEX_IFactoryGeneratedObject>, MITEBEX_IAbstractFactory
	{
		public Type [] SupportedBasicTypes
		{
			get;
			protected set;
		}

		protected MITEBEX_AbstractFactory ( MITEBEX_IDAL ds )
			: base ( ds )
		{
			// This abstract call runs inside the base constructor, before the derived constructor
			// body has run, so an implementation cannot rely on anything that body sets; the two
			// checks below then reject a null or empty result.
			InitializeSupportedBasicTypesArray ();
			if ( null == SupportedBasicTypes )
				throw new MITEBEX_Exception ( 934L, "Fatal error, the implementation of the factory doesn't allocate an instance for the SupportedBasicTypes array" );
			if ( 0 == SupportedBasicTypes.Length )
				throw new MITEBEX_Exception ( 935L, "Fatal error, the implementation of the factory doesn't declare at least one supported class type" );
		}

		public abstract void InitializeSupportedBasicTypesArray ();

		/// <summary>
		/// Abstract, array, enum and interface types are rejected first. A full pass looks for an
		/// exact match before any constructor comparison is tried. For example, with
		/// SupportedBasicTypes = { A } and a request for B, which derives from A, the first loop
		/// fails and B is accepted only if its constructors are identical to A's.
		/// </summary>
		public virtual bool CanGenerateInstancesOfType ( Type t )
		{
			if ( null == t )
				throw new MITEBEX_ArgumentNullException ( 938L, "t", "Cannot evaluate a null type reference for instantiation capabilities" );
			if ( t.IsAbstract )
				return false;
			if ( t.IsArray )
				return false;
			if ( t.IsEnum )
				return false;
			if ( t.IsInterface )
				return false;
			foreach ( Type supportedT in SupportedBasicTypes )
			{
				if ( supportedT.Equals ( t ) )
					return true; //tipo supportato esattamente
			}
			foreach ( Type supportedT in SupportedBasicTypes )
			{
				if ( Reflection.MITEBEX_UtilsReflection.IsTypeDerivedFromType ( t, supportedT ) ) //se il tipo richiesto deriva da un tipo supportato poco importa, il tipo originale è diverso ma per il resto è uguale. OK
				{
					if ( Reflection.MITEBEX_UtilsReflection.TypesHasIdenticalConstructors ( t, supportedT ) ) //l'unica differenza della classe che non conosco è che c'è del codice aggiunto (che io non vedo)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Every exception from the lookup or the type check is caught, including one caused by a
		/// null key, so this method reports false and does not throw.
		/// </summary>
		public bool CanGenerateInstancesOfKey ( MITEBEX_ICode key )
		{
			try
			{
				Type t = GetRequestedObjectTypeFromKey ( key );
				if ( null != t )
					return CanGenerateInstancesOfType ( t );
				return false; //type == null
			}
			catch
			{
				return false; //no type found
			}
		}

		/// <summary>
		/// Unlike GetItem, a null product here throws an argument exception (944) instead of being
		/// wrapped as a load failure.
		/// </summary>
		protected override void InitializeItem ( MITEBEX_ICode key, MITEBEX_IFactoryGeneratedObject o, MITEBEX_IIdentityProfile identity )
		{
			if ( null == key )
				throw new MITEBEX_ArgumentNullException ( 943L, "key", "The given key is null !" );
			if ( null == o )
				throw new MITEBEX_ArgumentException ( 944L, "Cannot initialize a null item !", "o" );
			o.Initialize ( key, Source, identity );
		}

		public override string ToString ()
		{
			return string.Format ( "Abstract factory: {0} basic types supported", SupportedBasicTypes.Length );
		}
	}

}
