/*
 * Generic singleton base that holds one game-context value of type T under propertyName.
 * InitGameContextModel connects it to a GameContextController: it attaches and subscribes an
 * observer for the key, attaches a cache component configured with cacheType and optional,
 * registers that component as a cache loader, and marks the singleton to survive scene loads.
 * GameContextUpdated stores incoming values for the matching key, cast to T.
 */
using UnityEngine;
using System;

namespace Belsavel.Core
{
    public class GameContextModel<T, S> : Singleton<S>, IGameContextModel
        where S : MonoBehaviour
    {
        private Belsavel.Core.GameContext.GameContextObserver _observer;    
        private Belsavel.Core.GameContext.GameContextController _gameContextController;
        
        [MultiplePropertyDrawerAttribute(
            "DefaultGameObjectName",
            "DisableInspectorOnPlay"
        )]
        public string propertyName;
        public bool optional;

        [SerializeField]
        private T _data;
        protected T Data
        {
            get { return _data; }
            // The setter is private, so subclasses can only read Data; incoming updates are
            // written straight to _data.
            private set { _data = value; }
        }

        public Belsavel.Core.GameContext.CacheDataType cacheType = Belsavel.Core.GameContext.CacheDataType.System;

        public void InitGameContextModel(Belsavel.Core.GameContext.GameContextController gcController)
        {
            _gameContextController = gcController;

            _observer = gameObject.GetOrAddComponent<Belsavel.Core.GameContext.GameContextObserver>();
            _observer.propertyName = propertyName;
            _observer.provider = _gameContextController;
            _observer.Subscribe();
            
            var cacheComponent = gameObject.GetOrAddComponent<Belsavel.Core.GameContext.GameContextCacheComponent>();
            cacheComponent.CacheDataType = cacheType;
            cacheComponent.Optional = optional;
            cacheComponent.Init(propertyName);
            gcController.RegisterCacheLoader(cacheComponent);
            
            dontDestroyOnLoad = true;
        }

        public virtual bool HasData()
        {
            // UserInfo overrides this because its payload also needs a nested record to exist.
            return (Data != null);
        }

        private void GameContextUpdated(Belsavel.Core.GameContext.GameContextObserver.GameContextUpdatedArgs args)
        {
            if (args.key != propertyName)
            {
                return;
            }
            
            try
            {
                // A value of the wrong type is logged with both type names and then rethrown, so
                // the stored value is left unchanged.
                _data = (T)args.value;
            }
            catch (System.InvalidCastException )
            {
                Debug.Log("Failed to cast type " + args.value.GetType() + " to type: " + typeof(T).ToString());
                throw;
            }
        }
    }
}
