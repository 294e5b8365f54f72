/*
 * Uses two extended-property entries of a container, a service key and an item code, to locate a
 * provider service and an item within it. With that item it either loads its dynamic reference XML
 * into the container's extended metadata, saves the container's metadata into it, or returns its
 * handler. All entry points require both property values to have readable content and the found
 * service to be an MITEBEX_IProvider; otherwise they change nothing or return null. Loading and
 * saving run as a super administrator, while FindMetadataItemHandler uses the caller's identity.
 * When a loaded item is missing, HandleDynamicMetadataLoadFailure either clears the container's
 * metadata or recreates the item from it.
 */
using System;
using System.Runtime.InteropServices;
using log4net;
using FenreTix.Classes.MetaData;
using FenreTix.Classes.Utils;
using FenreTix.Classes.Security;
using FenreTix.Classes.Xml;
using FenreTix.Classes.DesignPatterns.Factory;
using FenreTix.Classes.Services;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DataSource;

namespace FenreTix.Classes.DesignPatterns.Provider
{
	/// <summary>
	/// Utility methods to manage MITEBEX_IProvider objects
	/// </summary>
	[ComVisible(true)]
	public static class MITEBEX_ProviderUtils
	{
		#region Constants
		private static readonly ILog _log = LogManager.GetLogger(typeof(MITEBEX_ProviderUtils));

		/// <summary>
		/// The loader key names the service to look up through MITEBEX_IService.FindService. The
		/// reference key holds the code of the item inside that provider.
		/// </summary>
		public const string META_DATA_DYNAMIC_LOADER_KEY = "metaDataDynamicLoader";
		public const string META_DATA_DYNAMIC_REFERENCE_KEY = "metaDataDynamicReferenceKey";

		public const string WEB_PAGE_TITLE = "webPageTitle";
		public const string WEB_META_TAGS_KEYWORDS = "webMetaTagsKeywords";
		public const string WEB_META_TAGS_DESCRIPTION = "webMetaTagsDescription";
		#endregion

		#region Methods
		/// <summary>
		/// When the item exists, the container's metadata is applied onto its DynamicReference and
		/// saved with saveMode. Otherwise a new item is built from that XML through
		/// CreateOrUpdateByXmlDocument, and the reference key value is not passed to that call.
		/// </summary>
		public static void SaveDynamicMetadata(MITEBEX_IService servicesFinder,
			MITEBEX_IHasExtendedProperties extendendPropertiesContainer,
			MITEBEX_IHasExtendedMetadata extendendMetadataContainer,
			MITEBEX_DataSourceSaveMode saveMode
			)
		{
			if (_log.IsDebugEnabled)
			{
				_log.Debug("SaveDynamicMetadata: START");
			}

			// TryGetValue leaves the out value null when a key is missing. Both values then go
			// through the HasReadableContent check before any service lookup.
			extendendPropertiesContainer.ExtendedProperties.TryGetValue(META_DATA_DYNAMIC_LOADER_KEY, out string loaderKeyValue);
			extendendPropertiesContainer.ExtendedProperties.TryGetValue(META_DATA_DYNAMIC_REFERENCE_KEY, out string dynamicReferenceKeyValue);

			if (MITEBEX_Utils.HasReadableContent(loaderKeyValue) && MITEBEX_Utils.HasReadableContent(dynamicReferenceKeyValue))
			{
				// The "as" cast gives null for a service that is not an MITEBEX_IProvider, so a
				// wrong service type skips the save without an error.
				MITEBEX_IProvider dynamicProviderService = servicesFinder.FindService(loaderKeyValue) as MITEBEX_IProvider;
				if (dynamicProviderService != null)
				{
					if (_log.IsDebugEnabled)
					{
						_log.Debug("SaveDynamicMetadata: dynamicProviderService found");
					}
					MITEBEX_StringCode dynamicReferenceKey = new MITEBEX_StringCode(dynamicReferenceKeyValue);
					// No caller identity is taken, so the existence check, the read and the save
					// all run with super-administrator rights.
					MITEBEX_IIdentityProfile identity = MITEBEX_IdentityProfile.CreateSuperAdministrator();
					if (dynamicProviderService.Exists(dynamicReferenceKey, identity))
					{
						if (_log.IsDebugEnabled)
						{
							_log.Debug("SaveDynamicMetadata: item found with code " + dynamicReferenceKey);
						}

						MITEBEX_IItemHandler handler = dynamicProviderService.GetItem(dynamicReferenceKey, identity);
						// FromXmlDom must run before SaveData, or the stored data would not
						// reflect the container's metadata.
						handler.DynamicReference.FromXmlDom(extendendMetadataContainer.ExtendedMetadata);
						handler.DynamicReference.SaveData(saveMode, identity);

						if (_log.IsDebugEnabled)
						{
							_log.Debug("SaveDynamicMetadata: existing item saved = " + handler.DynamicReference);
						}
					}
					else
					{
						if (_log.IsDebugEnabled)
						{
							_log.Debug("SaveDynamicMetadata: item NOT found with code " + dynamicReferenceKey);
						}

						MITEBEX_IFactoryGeneratedObject newItem = dynamicProviderService.CreateOrUpdateByXmlDocument(
							extendendMetadataContainer.ExtendedMetadata, null, identity, saveMode);
						if (_log.IsDebugEnabled)
						{
							_log.Debug("SaveDynamicMetadata: new item created: " + newItem);
						}
					}
				}
			}

			if (_log.IsDebugEnabled)
			{
				_log.Debug("SaveDynamicMetadata: END");
			}
		}

		/// <summary>
		/// Resolves the provider from the container's properties and delegates to the overload
		/// below. If a value lacks content or the service is missing, the metadata stays as it was,
		/// and onLoadFailedAction is not applied.
		/// </summary>
		public static void LoadDynamicMetadata(MITEBEX_IService servicesFinder,
			MITEBEX_IHasExtendedProperties extendendPropertiesContainer,
			MITEBEX_IHasExtendedMetadata extendendMetadataContainer,
			MITEBEX_DynamicMetadataFailedLoadBehaviour onLoadFailedAction)
		{
			if (_log.IsDebugEnabled)
			{
				_log.Debug("LoadDynamicMetadata: START");
			}

			extendendPropertiesContainer.ExtendedProperties.TryGetValue(META_DATA_DYNAMIC_LOADER_KEY, out string loaderKeyValue);
			if (_log.IsDebugEnabled)
			{
				_log.Debug("LoadDynamicMetadata: loaderKeyValue = " + loaderKeyValue);
			}

			extendendPropertiesContainer.ExtendedProperties.TryGetValue(META_DATA_DYNAMIC_REFERENCE_KEY, out string dynamicReferenceKeyValue);
			if (_log.IsDebugEnabled)
			{
				_log.Debug("LoadDynamicMetadata: dynamicReferenceKeyValue = " + dynamicReferenceKeyValue);
			}

			if (MITEBEX_Utils.HasReadableContent(loaderKeyValue)
				&& MITEBEX_Utils.HasReadableContent(dynamicReferenceKeyValue))
			{
				if (_log.IsDebugEnabled)
				{
					_log.Debug("LoadDynamicMetadata: searching service with key  = " + loaderKeyValue);
				}

				MITEBEX_IProvider dynamicProviderService = servicesFinder.FindService(loaderKeyValue) as MITEBEX_IProvider;

				if (dynamicProviderService != null)
				{
					if (_log.IsDebugEnabled)
					{
						_log.Debug("LoadDynamicMetadata: service found with key  = " + loaderKeyValue);
					}

					LoadDynamicMetadata(dynamicProviderService, dynamicReferenceKeyValue,
						        extendendMetadataContainer, onLoadFailedAction);
				}
			}

			if (_log.IsDebugEnabled)
			{
				_log.Debug("LoadDynamicMetadata: END");
			}
		}

		/// <summary>
		/// dynamicLoaderService must be non-null, since it is used without a check. An existing
		/// item replaces the container's metadata with its ToXmlDom output; a missing item goes to
		/// HandleDynamicMetadataLoadFailure.
		/// </summary>
		public static void LoadDynamicMetadata(
			MITEBEX_IProvider dynamicLoaderService, string dynamicReferenceKeyValue,
			MITEBEX_IHasExtendedMetadata extendendMetadataContainer,
			MITEBEX_DynamicMetadataFailedLoadBehaviour onLoadFailedAction)
		{
			if (_log.IsDebugEnabled)
			{
				_log.Debug("LoadDynamicMetadata (2): START");
			}

			MITEBEX_StringCode dynamicReferenceKey = new MITEBEX_StringCode(dynamicReferenceKeyValue);
			MITEBEX_IIdentityProfile identity = MITEBEX_IdentityProfile.CreateSuperAdministrator();

			if (dynamicLoaderService.Exists(dynamicReferenceKey, identity))
			{
				if (_log.IsDebugEnabled)
				{
					_log.Debug("LoadDynamicMetadata (2): Item exists with code " + dynamicReferenceKey);
				}

				MITEBEX_IItemHandler handler = dynamicLoaderService.GetItem(dynamicReferenceKey, identity);
				extendendMetadataContainer.ExtendedMetadata = handler.DynamicReference.ToXmlDom();
			}
			else
			{
				if (_log.IsDebugEnabled)
				{
					_log.Debug("LoadDynamicMetadata (2): Item DOES NOT exists with code " + dynamicReferenceKey);
				}
				HandleDynamicMetadataLoadFailure(dynamicLoaderService, extendendMetadataContainer, onLoadFailedAction);
			}

			if (_log.IsDebugEnabled)
			{
				_log.Debug("LoadDynamicMetadata (2): END");
			}
		}

		/// <summary>
		/// Any behaviour value other than the two handled cases leaves the container's metadata
		/// unchanged.
		/// </summary>
		private static void HandleDynamicMetadataLoadFailure(MITEBEX_IProvider dynamicLoaderService,
			MITEBEX_IHasExtendedMetadata extendendMetadataContainer,
			MITEBEX_DynamicMetadataFailedLoadBehaviour onLoadFailedAction)
		{
			if (_log.IsDebugEnabled)
			{
				_log.Debug("HandleDynamicMetadataLoadFailure: START");
			}

			switch (onLoadFailedAction)
			{
				case MITEBEX_DynamicMetadataFailedLoadBehaviour.NullifyContainerReference:
					{
						if (_log.IsDebugEnabled)
						{
							_log.Debug("HandleDynamicMetadataLoadFailure: Nullifyng extended metadata...");
						}
						extendendMetadataContainer.ExtendedMetadata = null;
						break;
					}
				case MITEBEX_DynamicMetadataFailedLoadBehaviour.RecreateItemUsingMetadata:
					{
						if (_log.IsDebugEnabled)
						{
							_log.Debug("HandleDynamicMetadataLoadFailure: Creating new item with the given XML");
						}
						MITEBEX_IIdentityProfile identity = MITEBEX_IdentityProfile.CreateSuperAdministrator();
						// The container's current XML recreates the item with
						// AllowOverwriteWithBackup. The result's own XML then replaces the
						// metadata, so the container holds what the provider produced. A null
						// result leaves the metadata unchanged.
						MITEBEX_IFactoryGeneratedObject newItem = dynamicLoaderService.CreateOrUpdateByXmlDocument(
									   extendendMetadataContainer.ExtendedMetadata, null, identity,
									   MITEBEX_DataSourceSaveMode.AllowOverwriteWithBackup);
						if (newItem != null)
						{
							if (_log.IsDebugEnabled)
							{
								_log.Debug("HandleDynamicMetadataLoadFailure: New item created using XML. Assigning new XML to extended metadata");
							}
							extendendMetadataContainer.ExtendedMetadata = newItem.ToXmlDom();
						}

						break;
					}
			}

			if (_log.IsDebugEnabled)
			{
				_log.Debug("HandleDynamicMetadataLoadFailure: END");
			}
		}

		/// <summary>
		/// Performs the same lookup as the load and save methods, but checks existence and reads
		/// the item with the given identity. Returns null when a property value lacks content, when
		/// the service is missing or not a provider, or when the item does not exist for that
		/// identity.
		/// </summary>
		public static MITEBEX_IItemHandler FindMetadataItemHandler(
			MITEBEX_IService servicesFinder,
			MITEBEX_IHasExtendedProperties extendendPropertiesContainer,
			MITEBEX_IHasExtendedMetadata extendendMetadataContainer,
			MITEBEX_IIdentityProfile identity)
		{
			extendendPropertiesContainer.ExtendedProperties.TryGetValue(META_DATA_DYNAMIC_LOADER_KEY, out string loaderKeyValue);
			extendendPropertiesContainer.ExtendedProperties.TryGetValue(META_DATA_DYNAMIC_REFERENCE_KEY, out string dynamicReferenceKeyValue);

			if (MITEBEX_Utils.HasReadableContent(loaderKeyValue) && MITEBEX_Utils.HasReadableContent(dynamicReferenceKeyValue))
			{
				MITEBEX_IProvider dynamicProviderService = servicesFinder.FindService(loaderKeyValue) as MITEBEX_IProvider;
				if (dynamicProviderService != null)
				{
					MITEBEX_StringCode dynamicReferenceKey = new MITEBEX_StringCode(dynamicReferenceKeyValue);
					if (dynamicProviderService.Exists(dynamicReferenceKey, identity))
					{
						return dynamicProviderService.GetItem(dynamicReferenceKey, identity);
					}
				}
			}
			return null;
		}
		#endregion
	}
}
