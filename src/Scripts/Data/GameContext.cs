using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using ProtoBuf;
using Belsavel.Core.API;
using Belsavel.Core.Protobuf;
using UnityEngine;

namespace Belsavel.Core.GameContext
{
	/// <summary>
	/// Holds the current GameContextMessage, the cache components keyed by property name, and the
	/// observers. It merges each API response into them, notifies observers and saves to the
	/// offline cache.
	/// </summary>
	public class GameContextController : MonoBehaviour, IPropertyObservable<GameContextMessage>
	{
		[SerializeField]
		GameContextMessage _gameContext;
		ProtobufCache<GameContextMessage> _gameContextCache;
		HashSet<IPropertyObserver<GameContextMessage>> _observers = new HashSet<IPropertyObserver<GameContextMessage>>();
		Dictionary<string, GameContextCacheComponent> _cacheComponents = new Dictionary<string, GameContextCacheComponent>();
		
		//Static reference for caching (to avoid lag)
		static OfflineCacheWriter _offlineCacheWriter;

		public delegate void GameContextUpdatedCallback(Dictionary<string, object> updatedKeys);
		
		// Gets retrieved from APIRequest, called when any model has been DESERIALIZED into gameContext
		public static event GameContextUpdatedCallback OnGameContextUpdated = delegate(Dictionary<string, object> a) {}; // initialize with an empty delegate lest we have to check for null
		// Gets sent to all observers when OnAPIRequestSuccess gets fired from ProcessSuccessResponse
		public static event GameContextUpdatedCallback OnGameContextUpdatedFromServer = delegate(Dictionary<string, object> a) {}; // initialize with an empty delegate lest we have to check for null
		
		public void Init()
		{
			string path = Application.persistentDataPath + @"/gameContext.pb";
			_gameContextCache = new ProtobufCache<GameContextMessage>(path);
			// The static Save methods dereference this writer, so Init must run before any of them
			// and before TryLoadFromCache.
			_offlineCacheWriter = new OfflineCacheWriter(this);
			
			StormAPI.OnAPIRequestSuccess += HandleAPIRequestSuccess;
			StormAPI.OnAPIRequestError += HandleAPIRequestError;
		}

		void OnDestroy()
		{
			ClearObservers();
			// The StormAPI events are static and would otherwise keep calling this destroyed
			// controller.
			StormAPI.OnAPIRequestSuccess -= HandleAPIRequestSuccess;
			StormAPI.OnAPIRequestError -= HandleAPIRequestError;
		}

		void OnLevelWasLoaded(int level)
		{
			if (_gameContext != null)
			{
				//tell newly-loaded level what the current user info is
				NotifyObservers();
			}
		}
		
		void HandleAPIRequestSuccess(IAPIRequest request, ResponseMessage responseMessage)
		{
			UpdateGameContext(responseMessage, false);
		}
		
		/// <summary>
		/// Error responses go through the same merge because they can still carry game context
		/// data.
		/// </summary>
		void HandleAPIRequestError(IAPIRequest request, ResponseMessage responseMessage)
		{
			UpdateGameContext(responseMessage, false);
		}
		
		/// <summary>
		/// wasBootstrapped is true only for the packaged bootstrap data. In that case the server
		/// event and the offline save are skipped, and incoming user data is always used.
		/// </summary>
		void UpdateGameContext(ResponseMessage responseMessage, bool wasBootstrapped)
		{
			//extract raw bytes from the responseMessage
			byte[] incomingProtobuf = responseMessage.gameContext;
			byte[] patchProtobuf = responseMessage.patchGameContext;
			
			Dictionary<string, ProtobufMessage> deserializedModelMessages = responseMessage.deserializedModelMessages;
			string[] patchedModelKeys = responseMessage.patchedModelKeys;
			byte[][] patchedModelValues = responseMessage.patchedModelValues;
			
			bool wipeData = responseMessage.callResult.clearLocalData;
			long reqStartTime = responseMessage.startTime;
			long reqEndTime   = responseMessage.endTime;
			
			// A response with neither a full nor a patch context is ignored entirely, including
			// any model messages it carries.
			if (incomingProtobuf == null && patchProtobuf == null)
			{
				return;
			}
			
			// clear all of our previously deserialized properties...we a more up-to-date serialized versions
			if (_gameContext != null)
			{
				// Cleared so that observers and the offline save only see properties that this
				// response sets.
				_gameContext.ClearDeserializedProperties();
			}
			
			// Stays 1 unless an existing context is updated in place, in which case it holds the
			// version from before that update.
			uint incomingChangeEventVersion = 1;
			if( incomingProtobuf != null )
			{
				// it won't be null for OnAPIRequestError responses
				// this can occur for misc error cases such as app version mismatch
				if( wipeData || _gameContext == null )
				{
					// preserve SystemDataVersion because it's not passed in with GameContext during
					// gametool bootstrapping
					string systemDataVersionToPersist = null;
					if( _gameContext != null )
					{
						systemDataVersionToPersist = _gameContext.SystemDataVersion;
					}

					// A wipe or a first context replaces the object outright, which drops all
					// earlier values.
					_gameContext = ProtobufMessage.Deserialize<GameContextMessage>(incomingProtobuf);

					// Re-set new _gameContext with persisted SystemDataVersion if there's no SystemDataVersion in new _gameContext.
					if( ( _gameContext.SystemDataVersion == null ) && ( systemDataVersionToPersist != null ) )
					{
						// A fresh message is not frozen, so its setter works here. Setting the
						// property on the deserialized context directly would throw.
						GameContextMessage patch = new GameContextMessage();
						patch.SystemDataVersion = systemDataVersionToPersist;
						_gameContext.TryPatch( patch );
					}
				}
				else
				{
					// deserialize the GameContext message for this particular response
					// this already patched itself within our DeserializeGameContext
					incomingChangeEventVersion = _gameContext.ChangeEventVersion;
					_gameContext.Deserialize(incomingProtobuf);
				}
			}
			
			// A patch with no base context has nothing to apply to.
			if (_gameContext == null)
			{
				return;
			}
			
			//if the handed over messages dictionary is null, (we actually deserialized from the response)
			//then deserialize the messages.
			if (deserializedModelMessages == null)
			{
				// Callers may hand over models that are already deserialized. Only when they are
				// absent are models built from the raw key and value arrays.
				deserializedModelMessages = DeserializeProtobufMessages(responseMessage.modelKeys, responseMessage.modelValues);
			}
			
			// determine if we should write the incoming UserData into the cache
			// if LoginController.UseAsyncLogin is false, we can trust that the UserInfo
			// from the responseMessage can already be cached
			bool shouldUseServerUserData = true;
			// Bootstrap data and synchronous login always take the server's user data.
			if( !wasBootstrapped && LoginController.Instance.UseAsyncLogin )
			{
				if( deserializedModelMessages.ContainsKey("UserInfo") )
				{
					// if wipeData == true, it means a user has logged in and it's always safe to cache
					// the user data.
					// Otherwise, it presents a potential race condition where:
					// - Thread 1 attempts to write UserData to cache.
					// - Thread 2 attempts to write UserData to cache.
					// - Thread 1 checks incomingChangeEventVersion and incomingChangeEventVersion is greater than
					//   _gameContext.ChangeEventVersion. It does the write.
					// - Thread 2 checks incomingChangeEventVersion and incomingChangeEventVersion is greater than
					//   _gameContext.ChangeEventVersion. However, since Thread 1 wrote UserData to disk, the LastWriteTime
					//   of UserData cache file is later than <our_cache_creation_time>. Thread 2 will cache its version
					//   of the UserData over the newer version.
					// So for non-wipe cases, we will not bother with caching user data if there's already a newer
					// ChangeEventVersion present than incomingChangeEventVersion.
					if( !wipeData && ( incomingChangeEventVersion > _gameContext.ChangeEventVersion ) )
					{
						UpdateChangeEventVersion( incomingChangeEventVersion );
						shouldUseServerUserData = false;
					}
					
					IUserInfoMessage receivedUserInfo = deserializedModelMessages["UserInfo"] as IUserInfoMessage;
					if( UserInfo.Instance.WasBootstrapped )
					{
						// in LoginController.UseAsyncLogin == true case, we need to patch the bootstrapped information
						// with the server-returned information. Ensure we patch the id and the mob id only 
						PatchBootstrappedUserInfoFromServerData( receivedUserInfo );
					}
					else if( ( UserInfo.IsAvailable() ) &&
					         ( UserInfo.Instance.Id != receivedUserInfo.UserInfo.id ) )
					{
						// we need to delete out our UserInfo and SharedData if we receive a different UserInfo
						// id back from the loaded UserData. In normal, valid cases, we don't have to worry about
						// this. However, special uninstall / install retainUserInfo logic and deleted databases
						// can cause the offline cache to indicate an existing login but have the server say otherwise.
						shouldUseServerUserData = true;
					}
				}
				else
				{
					// Under async login, a response without UserInfo leaves cached user components
					// untouched.
					shouldUseServerUserData = false;
				}
			}
			
			// we write to cache before we call the events, since we need the old data to be initialized for lower level Init()'s
			// e.g. we need to init the cached story properties before service accessors
			
			// patch our local properties with the data we just deserialized from the protobuf messages
			WriteNewGameData(deserializedModelMessages, shouldUseServerUserData);
			
			// then patch our local properties with the patch data if we have any
			_gameContext.TryPatch(ProtobufMessage.Deserialize<GameContextMessage>(patchProtobuf));
			
			// If there are patches to the deserializedModelMessages, deserialize them and try patching them into the _cacheComponents
			if (patchedModelKeys != null && patchedModelValues != null)
			{
				// patchedModelValues must have at least as many entries as patchedModelKeys. Keys
				// with no registered component, or whose component holds no ProtobufMessage yet,
				// are dropped.
				for (int i = 0; i < patchedModelKeys.Length; i++)
				{
					if (_cacheComponents.ContainsKey(patchedModelKeys[i]))
					{
						GameContextCacheComponent cp = _cacheComponents[patchedModelKeys[i]];
						if ( (cp.ModelMessage != null) && (cp.ModelMessage is ProtobufMessage) )
						{
							SelfDescribingProtobufMessage patchMessage = ProtobufMessage.Deserialize<SelfDescribingProtobufMessage>(patchedModelValues[i]);
							// The model is patched in place. Its key is not added to
							// DeserializedProperties, so this patch alone notifies no observer and
							// triggers no offline save for it.
							if (patchMessage != null)
							{
								((ProtobufMessage)cp.ModelMessage).TryPatch((ProtobufMessage)patchMessage.GetContainedMessage());
							}
						}
					}
				}
			}
			
			// store all the just-deserialized game context properties into offline cache
			if( !wasBootstrapped )
			{
				// notify everyone that this global event has been finished
				OnGameContextUpdatedFromServer(_gameContext.DeserializedProperties);
				
				// Runs on a new thread and returns at once. Ordering between concurrent saves
				// rests on the writer's lock.
				SaveDeserializedPropertiesToOfflineCache(_gameContext.DeserializedProperties);
			}

			// Set timeSkew if we can
			if( deserializedModelMessages.ContainsKey("UserInfo") )
			{
				IUserInfoMessage userInfo = (IUserInfoMessage)deserializedModelMessages["UserInfo"];
				// Both times must be positive and share a unit with serverTime. Example: start
				// 1000 and end 1200 give a midpoint of 1100, and a serverTime of 1500 gives a skew
				// of 400.
				if ( (reqStartTime > 0) && (reqEndTime > 0) )
				{
					TimeUtils.timeSkew = userInfo.UserInfo.serverTime - Convert.ToInt64((reqStartTime + reqEndTime) / 2.0);
				}
			}
			
			//trigger observers
			NotifyObservers();
		}
		
		/// <summary>
		/// Takes only id and mobId from the server and keeps every other bootstrapped field. Does
		/// nothing when no UserInfo component is registered or it holds no IUserInfoMessage.
		/// </summary>
		void PatchBootstrappedUserInfoFromServerData( IUserInfoMessage receivedUserInfo )
		{
			if( ( receivedUserInfo == null ) ||
			    ( !_cacheComponents.ContainsKey( "UserInfo" ) ) )
			{
				return;
			}
			
			IUserInfoMessage existingUserInfo = _cacheComponents[ "UserInfo" ].ModelMessage as IUserInfoMessage;
			if( existingUserInfo != null )
			{
				// for the bootstrap flow, use Login to acquire:
				// - x_id or backend id
				// - momid
				// all the other info was retrieved from the bootstrapped data
				UserInfoMessage existingUi = existingUserInfo.UserInfo;
				existingUi.id = receivedUserInfo.UserInfo.id;
				existingUi.mobId = receivedUserInfo.UserInfo.mobId;
				existingUserInfo.UserInfo.TryPatch( existingUi );

				_cacheComponents[ "UserInfo" ].ModelMessage = (ProtobufMessage)existingUserInfo;
				return;
			}
		}
		
		/// <summary>
		/// Null arrays give an empty dictionary, and modelValues must be at least as long as
		/// modelKeys. Values that do not yield a ProtobufMessage are dropped, and a repeated key
		/// keeps its last value.
		/// </summary>
		public static Dictionary<string, ProtobufMessage> DeserializeProtobufMessages( string[] modelKeys, byte[][] modelValues )
		{
			Dictionary<string, ProtobufMessage> deserializedModelMessages = new Dictionary<string, ProtobufMessage>();
			
			if( (modelKeys == null) || (modelValues == null) )
			{
				return deserializedModelMessages;
			}
			
			for (int i = 0; i < modelKeys.Length; i++)
			{
				SelfDescribingProtobufMessage selfDescribingMessage = ProtobufMessage.Deserialize<SelfDescribingProtobufMessage>(modelValues[i]);
				if (selfDescribingMessage != null)
				{
					ProtobufMessage containedMessage = selfDescribingMessage.GetContainedMessage() as ProtobufMessage;
					if (containedMessage != null)
					{
						deserializedModelMessages[modelKeys[i]] = containedMessage;
					}	
				}
			}
			
			return deserializedModelMessages;
		}
		
		// this function writes in all the new fresh data from the incoming progobuf messages. any cache components that already exist or have the same key will be overwritten (replaced)
		private void WriteNewGameData(Dictionary<string, ProtobufMessage> incomingData, bool shouldUseServerUserData)
		{
			foreach (KeyValuePair<string, ProtobufMessage> keyValuePair in incomingData)
			{
				string deserializedModelKey = keyValuePair.Key;
				ProtobufMessage message = keyValuePair.Value;

				// Incoming keys with no registered component are dropped and never reach
				// DeserializedProperties.
				if (_cacheComponents.ContainsKey(deserializedModelKey))
				{
					GameContextCacheComponent cachedComponent = _cacheComponents[deserializedModelKey];
					// The kept cached model is still put into DeserializedProperties, so its
					// observers are notified with the existing value.
					if( ( !shouldUseServerUserData ) && ( cachedComponent.IsUserData() ) )
					{
						// don't update if this a UserData component and we don't want to use new userData over existing data
						_gameContext.DeserializedProperties[deserializedModelKey] = cachedComponent.ModelMessage;
					}
					else
					{
						cachedComponent.ModelMessage = message;
						_gameContext.DeserializedProperties[deserializedModelKey] = message;
					}
				}
			}
		}
		
		// implementation of IPropertyObservable<T>
		public IDisposable Subscribe(IPropertyObserver<GameContextMessage> observer)
		{
			// Adding the same observer twice has no effect because the set ignores duplicates.
			_observers.Add(observer);
			return new Unsubscriber(_observers, observer);
		}
		
		// go through the list of active observers and fire off notifications based the observers' choice of property to observe
		private void NotifyObservers()
		{
			// Observers hear only about properties present in DeserializedProperties. OnNext must
			// not subscribe or unsubscribe, since the set is being enumerated.
			if (_gameContext == null)
			{
				return;
			}
			if (_observers == null)
			{
				return;
			}
			if (_gameContext.DeserializedProperties == null)
			{
				return;
			}
			foreach (IPropertyObserver<GameContextMessage> o in _observers)
			{
				string propertyName = o.GetObservedProperty();
				if (_gameContext.DeserializedProperties.ContainsKey(propertyName))
				{
					o.OnNext(_gameContext, GetPropertyValue(propertyName));
				}
			}

			// The global event fires after the per-observer calls, even when no observer matched.
			OnGameContextUpdated(_gameContext.DeserializedProperties);
		}

		private void ClearObservers()
		{
			// Copied first because OnCompleted may dispose its subscription and change the set
			// mid-loop.
			IPropertyObserver<GameContextMessage>[] _observersCopy = new IPropertyObserver<GameContextMessage>[_observers.Count];
			_observers.CopyTo(_observersCopy);

			foreach (IPropertyObserver<GameContextMessage> o in _observersCopy)
			{
				if (o != null)
				{
					o.OnCompleted();
				}
			}
			_observers.Clear();
		}

		// fetch the deserialized message based on the property name.
		// this returns a heterogeneous type so all property observers must do conversions if they wish to see their type.
		private object GetPropertyValue(string propertyName)
		{
			if (_gameContext == null)
			{
				return null;
			}
			// Public properties of GameContextMessage are looked up first. Names such as
			// contentCdnVersion are fields, not properties, so they fall through to the cache
			// components.
			PropertyInfo propInfo = _gameContext.GetType().GetProperty(propertyName);
			if (propInfo == null)
			{
				if (_cacheComponents.ContainsKey(propertyName))
				{
					return _cacheComponents[propertyName].ModelMessage;
				}
				return null;
			}
			
			return propInfo.GetValue(_gameContext, null);
		}

		#region implementation of IPropertyObserver
		class Unsubscriber : IDisposable
		{
			HashSet<IPropertyObserver<GameContextMessage>> _observers;
			IPropertyObserver<GameContextMessage> _observer;

			public Unsubscriber(HashSet<IPropertyObserver<GameContextMessage>> observers, IPropertyObserver<GameContextMessage> observer)
			{
				_observers = observers;
				_observer = observer;
			}

			public void Dispose()
			{
				// HashSet.Remove is a no-op when the observer is absent, so disposing twice is
				// harmless.
				_observers.Remove(_observer);
			}
		}
		#endregion
		
		// add a particular cache component to be managed by this GameContextController
		public void RegisterCacheLoader(GameContextCacheComponent cacheLoader)
		{
			// A later registration with the same PropertyName replaces the earlier one.
			_cacheComponents[cacheLoader.PropertyName] = cacheLoader;
		}
		
		/*
		 * resource loading operations
		 *
		 * GameContextController will attempt to cache with the following methodology:
		 * 1. Load the main gameContext.pb cache
		 * 		This will contain the current SystemDataVersion
		 * 2. For each GameContextCacheComponent, read in the particular, named data file
		 * 		Named data files include the SystemDataVersion within their filenames so there is no way to
		 * 		accidentally load an incorrect version of cached data. For example:
		 * 		User cache: sdv<SystemDataVersion>_usr.pb
		 * 		System cache: sdv<SystemDataVersion>_sys.pb
		 * 3. If everything is read in correctly, we consider ourselves cached.
		 * 
		 * If either of these steps fail, we fall back to the android_gamedata_bootstrap or android_gamedata_bootstrap_<REGION>
		 * assets that were shipped with this binary. This bootstrap data gets the user up and runnning immediately and
		 * gets us to the point where the server can be contacted, hopefully to get a full grab of resource data.
		 */
		public bool TryLoadFromCache(bool useBootstrap)
		{
			// Also stays true when the bootstrap succeeds.
			bool success = true;
			
			bool clearFullCache = false;
			
			_gameContext = _gameContextCache.ReadFromCache();
			if (_gameContext != null)
			{
				ProtobufCache<SelfDescribingProtobufMessage> cache = null;
				foreach (GameContextCacheComponent cp in _cacheComponents.Values)
				{
					if ( cp.ShouldNotCache() )
					{
						// no need to deserialize things that aren't cached
						continue;
					}
					
					// Each cache component handles its own caching strategy and can be versioned via SystemDataVersion
					// or bound to a particular user.
					// For example:
					// - sdv<Version>_usr.pb will only contain USER data that was relevant to <Version> of the cache
					// - sdv<Version>_sys.pb will only contains SYSTEM data that was relevant to <Version> of the cache
					
					string cachePath = cp.GetCachePathWithSDV( _gameContext.SystemDataVersion );
					cache = new ProtobufCache<SelfDescribingProtobufMessage>( cachePath );
					SelfDescribingProtobufMessage message = cache.ReadFromCache();

					if (message != null)
					{
						ISerializableByteArray containedMessage = message.GetContainedMessage();
						if (containedMessage != null)
						{
							cp.ModelMessage = containedMessage;
							// Loaded models go straight into DeserializedProperties, so the
							// NotifyObservers call below reports them.
							_gameContext.DeserializedProperties[cp.PropertyName] = containedMessage;
						}
					}
					else
					{
						// most cache components are not optional and we cannot progress without them
						// optional cache components can be safely skipped
						if( cp.Optional )
						{
							continue;
						}

						success = false;
						
						// we cannot consider our cache to be valid since we didn't load in one of our
						// cached components, keep going through the rest of the loops to load our bootstrap
						if( cp.IsVersionedSystemData() )
						{
							// however, if we ever fail to load a versioned cache file, we assume that
							// something is wrong with our sdv in GameContext.pb so we'll want to wipe
							// everything at the end of this loop
							clearFullCache = true;
							// The remaining components are left unloaded.
							break;
						}
					}
				}
				
				if (success)
				{
					// Observers hear nothing unless every required component loaded.
					NotifyObservers();
				}
			}
			else if (!useBootstrap || !TryToBootstrap())
			{
			 	// Reached only when gameContext.pb is missing or unreadable and bootstrapping is
			 	// off or fails. A failed component file never triggers the bootstrap.
			 	success = false;
				clearFullCache = true;
			}
			
			// we uh, cleared the cache, so tell gamecontext we don't have any SDVs on disk
			if( clearFullCache &&
			    ( _gameContext != null ) )
			{
				// Only the DeserializedProperties entry changes here. The SystemDataVersion
				// property keeps its value, and no file is deleted.
				_gameContext.DeserializedProperties[ "SystemDataVersion" ] = string.Empty;
			}
			
			return success;
		}
		
		//Handles bootstrapping for when there the protobuf cache is not avaialble or likely out of date
		public bool TryToBootstrap()
		{
			// first, see if we have a locale-specific bootstrap file
			string bootstrapResource = "android_gamedata_bootstrap";
			// Lookup order is "<resource>_<languageCode>", then "<resource>_en". Returns false if
			// neither exists.
			string languageCode = DeviceUtils.Instance.LanguageCode;
			
			string bootstrapLocale = bootstrapResource + "_" + languageCode;
			string defaultLocalizedBootstrap = bootstrapResource + "_en";
			TextAsset localizedBootstrap = Resources.Load(bootstrapLocale) as TextAsset;
			if (localizedBootstrap == null)
			{
				localizedBootstrap = Resources.Load(defaultLocalizedBootstrap) as TextAsset;
				if ( localizedBootstrap == null )
				{
					//We dont have a bootstrap resource
					return false;
				}
			}
			
			ResponseMessage fakeResponse = new ResponseMessage();
			fakeResponse.Deserialize(localizedBootstrap.bytes);
			// Returning true means a resource was found and merged, not that it produced a
			// context.
			UpdateGameContext( fakeResponse, true );
			
			return true;
		}
		
		/*
		 * cache saving operations
		 *
		 * after we load in our current GameContext state to DeserializedProperties, we need to cache some current states during gameplay
		 * in case a user kills off the app with unsent APIRequests still pending...these APIRequests can change the cached GameContext
		 * state and get lost since we would not have written their information to disk yet. The following functions will properly
		 * cache the updated GameContext states while in a newly-spawned thread to not block gameplay.
		 *
		 * granted, these are still very lousy designs and we should've gone with an article scheduling / cache invalidation / eager caching-versus-lazy caching 
		 * design to save the cached GameContext states in a timely manner.. but in the spirit of getting things done...
		 */

		public static void SaveUserToOfflineCache()
		{
			// Each static save starts its own thread.
			_offlineCacheWriter.SaveUserToOfflineCacheAsynchronized();
		}
		
		public static void SaveDeserializedPropertiesToOfflineCache( Dictionary<string, object> deserializedProperties )
		{
			_offlineCacheWriter.SaveDeserializedPropertiesToOfflineCacheAsynchonized( deserializedProperties );
		}
	
		public static void SaveAllDataToOfflineCache()
		{
			_offlineCacheWriter.SaveAllDataToOfflineCacheAsynchronized();
		}

		// nasty, layer-breaking function for cache tester to invalidate the current cache file
		public void DebugClearCache()
		{
			ClearFullCache();
		}
		
		public void DebugSyncCache()
		{
			StormAPI.Instance.PerformRequest<LoginMessage>();
		}
		
		/// <summary>
		/// gameContext.pb is deleted in both modes. Only component files for the current
		/// SystemDataVersion are removed, and _gameContext must not be null.
		/// </summary>
		public void ClearFullCache( bool userDataOnly = false )
		{
			// wipe out gameContext.pb and all the sdv*.pb files
			_gameContextCache.DeleteCache();
			foreach (GameContextCacheComponent cp in _cacheComponents.Values)
			{
				if( ( userDataOnly ) &&
				    ( !cp.IsUserData() ) )
				{
					// skip clearing out this cache component, it's not UserData
					continue;
				}
				
				string cachePath = cp.GetCachePathWithSDV( _gameContext.SystemDataVersion );
				ProtobufCache<SelfDescribingProtobufMessage> cache = new ProtobufCache<SelfDescribingProtobufMessage>( cachePath );
				if( cache.CacheExists() )
				{
					cache.DeleteCache();
				}
			}
		}
		
		/*
		 * this function works when we get showExpirationView missions after this particular ChangeEventVersion of GameContext
		 * data has already been written to disk.
		 * 
		 * Currently showExpirationView is the only core use case for updating solely changeEventVersion on disk. Otherwise,
		 * userInfo is updated by all other code paths that reference userInfo.
		 */ 
		public void UpdateChangeEventVersion( uint newChangeEventVersion )
		{
			if( _gameContext == null )
			{
				// must've died before our cache was written...nothing to do
				return;
			}
			
			// Versions only move forward, so an equal value changes nothing either.
			if( newChangeEventVersion <= _gameContext.ChangeEventVersion )
			{
				// no need to update disk version since our version is already newer
				return;
			}

			// direct from memory to on-disk update
			GameContextMessage patchedContext = new GameContextMessage();
			// Patched rather than set, because a deserialized context is frozen and its setter
			// would throw.
			patchedContext.ChangeEventVersion = newChangeEventVersion;
			_gameContext.TryPatch( patchedContext );
			
			// Rewrites only User components and gameContext.pb.
			SaveUserToOfflineCache();
		}
		
		public uint GetChangeEventVersion()
		{
			// Throws before any context is loaded.
			return this._gameContext.ChangeEventVersion;
		}

		/*
		 * shorthand offline cache saving operations
		 */
		
		// encapsulate the thread-saves
		private class OfflineCacheWriter
		{
			private string _persistentDataPath;
			private GameContextController _gameContextController;
			private object _cacheWritingLock = new object();

			public OfflineCacheWriter( GameContextController gameContextController )
			{
				_gameContextController = gameContextController;
				// Read once here on the main thread, since Unity allows
				// Application.persistentDataPath only there and the saves run on worker threads.
				_persistentDataPath = Application.persistentDataPath;
			}

			private GameContextMessage GameContextMessage
			{
				get
				{
					// Read live, so a save sees the context as it is when the thread runs, not
					// when the thread was started.
					return _gameContextController._gameContext;
				}
			}
			
			private string SystemDataVersion
			{
				get
				{
					return _gameContextController._gameContext.SystemDataVersion;
				}
			}
			
			// plain save the current gameContext to file
			public void SaveUserToOfflineCacheAsynchronized()
			{
				Thread newThread = new Thread(() => {
					SaveToOfflineCacheSyncronized( true, null );
				});
				
				newThread.Start();
			}
			
			// overwrite the sdv*.pb caches in which the gameContext.DeserializedProperties has those deserializedProperties
			public void SaveDeserializedPropertiesToOfflineCacheAsynchonized( Dictionary<string, object> deserializedProperties )
			{
				Thread newThread = new Thread(() => {
					SaveToOfflineCacheSyncronized( false, deserializedProperties );
				});
				newThread.Start();
			}
			
			// forcibly overwrite the sdv*.pb caches
			public void SaveAllDataToOfflineCacheAsynchronized()
			{
				Thread newThread = new Thread(() => {
					SaveToOfflineCacheSyncronized( false, null );
				});
				newThread.Start();
			}
			
			/// <summary>
			/// onlyCacheUser limits writes to User components. A non-null deserializedProperties
			/// limits rewrites of existing System files to the keys it contains. Existing SDV files
			/// are never rewritten.
			/// </summary>
			public void SaveToOfflineCacheSyncronized( bool onlyCacheUser, Dictionary<string, object> deserializedProperties )
			{
				// nothing to save
				if( ( GameContextMessage == null ) ||
				    ( string.IsNullOrEmpty( this.SystemDataVersion ) ) )
				{
					// Every component path embeds the SystemDataVersion, so without it there is
					// nowhere to write.
					Debug.LogWarning("No GameContextMessage or SystemDataVersion found when trying to cache");
					return;
				}

				// keep all file io in synchronized blocks since  we need our writes to be atomic for cacheContents
				lock (_cacheWritingLock)
				{
					ProtobufCache<SelfDescribingProtobufMessage> cache = null;

					foreach (GameContextCacheComponent cp in _gameContextController._cacheComponents.Values)
					{
						if( ( cp.ModelMessage == null ) ||
						    ( cp.ShouldNotCache() ) )
						{
							// no need to cache things that aren't deserialized
							continue;
						}
						
						// Each cache component handles its own caching strategy and can be versioned via SystemDataVersion
						// or bound to a particular user.
						// For example:
						// - sdv<Version>_usr.pb will only contain USER data that was relevant to <Version> of the cache
						// - sdv<Version>_sys.pb will only contains SYSTEM data that was relevant to <Version> of the cache
						
						string cachePath = cp.GetCachePathWithSDV( this.SystemDataVersion );
						if (File.Exists(cachePath))
						{
							// Other data types, such as User, are always rewritten.
							switch (cp.CacheDataType)
							{
								case CacheDataType.SDV:
									// These are deleted in CleanupOldCacheFiles
									continue;
									
								case CacheDataType.System:
									// Do not resave if the cache exists
									if( ( deserializedProperties != null ) &&
									    ( !deserializedProperties.ContainsKey( cp.PropertyName ) ) )
									{
										continue;
									}
									break;
							}
						}
						
						if( onlyCacheUser &&
						    ( cp.CacheDataType != CacheDataType.User ) )
						{
							continue;
						}
						
						cache = new ProtobufCache<SelfDescribingProtobufMessage>( cp.GetCachePathWithSDV( this.SystemDataVersion ) );
						// Write errors are swallowed so that one failed component does not stop
						// the rest or the gameContext.pb write.
						try
						{
							cache.WriteToCache(new SelfDescribingProtobufMessage( cp.ModelMessage ) );
						}
						catch(ProtobufCacheException) { } // no external, file-caching exceptions allowed
					}
					
					// the main gameContext.pb cache has to be loaded last, since gameContext.pb contains the SDV and if we were to restart the app
					// after gameContext.pb wrote a potentially new SDV while sdv*.pb still contained the OLD SDV, our previously written sdv*.pb (sys
					// could carry invalid information about new entities, such as stories.)
					_gameContextController._gameContextCache.WriteToCache( this.GameContextMessage );
					
					// Runs after gameContext.pb is written, so the files that are kept match the
					// version just saved.
					CleanupOldCacheFiles();
				}
			}
			
			private string[ ] GetAllVersionedSystemDataCacheFiles()
			{
				return Directory.GetFiles( _persistentDataPath, "sdv*.pb" );
			}

			// there's no reason to keep old cache files around since we only have one active sdv in use at a time. the only exception is if _sys.pb or _usr.pb files are so large that it takes too long to write / load properly.
			// in this case, just modify CleanupOldCachedFiles so that it doesn't delete the files after they've been written to a particular SDV directory
			private void CleanupOldCacheFiles()
			{
				// Keeps any sdv*.pb whose name contains the current SystemDataVersion and deletes
				// the rest. With "42", sdv42_usr.pb stays and sdv41_usr.pb is deleted.
				string[ ] sdvCachedFiles = GetAllVersionedSystemDataCacheFiles();
				if( ( sdvCachedFiles != null ) &&
				    ( sdvCachedFiles.Length > 0 ) )
				{
					foreach( string file in sdvCachedFiles )
					{
						if( !file.Contains( this.SystemDataVersion ) )
						{
							File.Delete(file);
						}
					}
				}
			}
		}
	}
	
	//Utility Component for editor and for easy UI binding.
	//Attach this to a GameObject
	//Then set the propertyName to be the property in the GameContextMessage you want to subscribe to.
	//You can then create a handler with the following signature in the script containing the object that will accept callbacks when it gets a GameContextUpdate.
	//
	//	void GameContextUpdated(GameContextObserver.GameContextUpdatedArgs args)
	//  {
	//  }
	//
	//You can now cast args.value to the correct type for your propertyName.
	[AddComponentMenu("")]
	public class GameContextObserver : MonoBehaviour , IPropertyObserver<GameContextMessage>
	{
		[MultiplePropertyDrawer("DefaultGameObjectName", "DisableInspectorOnPlay")]
		public string propertyName;					//The name of the property to observe. It MUST match the name of a property in GameContextMessage.
		
		public object value = null;					//The last value gotten from the observer.
		
		[DisableInspectorOnPlay]
		public GameContextController provider;		//The provider of GameContextMessages.
		
		/// <summary>
		/// Handle from the provider, disposed on re-subscribe and on destroy.
		/// </summary>
		private IDisposable _unsubscriber;
		
		public class GameContextUpdatedArgs
		{
			public string key;
			public object value;
			
			public GameContextUpdatedArgs()
			{
			}
			public GameContextUpdatedArgs(string key, object value)
			{
				this.key=key;
				this.value=value;
			}
		}
		
		/* Implementation of IObserver<GameContextMessage> */
		public virtual void OnNext(GameContextMessage gameContext, object propertyValue)
		{
			// SendMessage reaches only components on this GameObject, and a missing receiver is
			// not an error.
			value = propertyValue;
			GameContextUpdatedArgs args = new GameContextUpdatedArgs(propertyName, value);
			SendMessage("GameContextUpdated",args,SendMessageOptions.DontRequireReceiver);
		}
		
		public virtual void OnCompleted()
		{
		}
		
		public virtual void OnError(Exception exception)
		{
			Debug.LogWarning(exception.Message);
		}
		
		public string GetObservedProperty()
		{
			return propertyName;
		}
		
		void OnDestroy()
		{
			if (_unsubscriber != null)
			{
				_unsubscriber.Dispose();
			}
		}

		//Call this to subscribe to the notifications for GameContextMessages.
		//Pass in the script location that you want to recieve the notifications from.
		public void Subscribe()
		{
			// Drops the old subscription first. If propertyName or provider is missing, the
			// observer stays unsubscribed.
			if (_unsubscriber != null)
			{
				_unsubscriber.Dispose();
			}
			if (string.IsNullOrEmpty(propertyName))
			{
				Debug.LogWarning("Key to observe not specified. Will not subscribe for notifications for class: " + GetType().ToString(), this);
				return;
			}
			if (provider == null)
			{
				Debug.LogWarning("Provider not specified. Will not subscribe for notifications for class: " + GetType().ToString(), this);
				return;
			}
			_unsubscriber = provider.Subscribe(this);
		}
	}
}
