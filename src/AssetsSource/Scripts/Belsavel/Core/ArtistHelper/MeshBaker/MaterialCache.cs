/*
 * Snapshots and restores the materials on every Renderer under one GameObject, so an object can
 * switch between named material states. Save records each renderer's shared material under a state
 * key, keyed by renderer name. Restore writes those materials back, and RestoreLast reuses the key
 * most recently saved or restored. Save and Restore both do nothing when the parent GameObject is
 * null.
 */
using System.Collections.Generic;
using UnityEngine;

//Helper class so we can cache materials easier when dealing switching states on an object...

namespace Belsavel.Core
{
    public class MaterialCache
    {
        /// <summary>
        /// Maps each state key to a map of renderer name to the shared material that renderer had
        /// when saved.
        /// </summary>
        Dictionary<string, Dictionary<string, Material>> _cache;
        GameObject _parent;
        string _lastStateKey;

        public MaterialCache(GameObject parent)
        {
            _parent = parent;
            _cache = new Dictionary<string, Dictionary<string, Material>>();
        }

        public bool Exists( string key )
        {
            return _cache.ContainsKey( key );
        }

        public void Save( string key , bool overwrite = true )
        {
            if ( _parent == null )
            {
                return;
            }
            _lastStateKey = key ;
            // Saving an existing key replaces its whole snapshot. Renderers with no shared
            // material are left out, and renderers that share a name share one entry, with the
            // last one visited winning.
            _cache[ key ] = new Dictionary<string, Material>() ;

            foreach ( Renderer renderer in _parent.GetComponentsInChildren<Renderer>() )
            {
                if ( (  renderer.sharedMaterial != null )   )
                {
                    _cache[ key ][ renderer.name ] = renderer.sharedMaterial ;
                }
            }
        }

        //---------------------------------------------------------------------------------------
        public void Restore( string key )
        {
            if ( _parent == null )
            {
                return;
            }

            if ( key == null || _cache == null || !_cache.ContainsKey( key ) )
            {
                return;
            }

            _lastStateKey = key ;
            Dictionary<string, Material> mcache = _cache[ key ] ;

            // Renderers absent from the snapshot, including ones added after Save, keep their
            // current material. Every renderer whose name matches an entry gets that entry's
            // material.
            foreach ( Renderer renderer in _parent.GetComponentsInChildren<Renderer>() )
            {
                // SKipped for objs without a state.
                if ( _cache.Count > 0 )
                {
                    if ( !mcache.ContainsKey( renderer.name ) ) 
                    {                        
                        continue;
                    }
                    renderer.sharedMaterial = mcache[ renderer.name ] ;
                }
            }

        }
        //---------------------------------------------------------------------------------------
        public void RestoreLast()
        {
            // Does nothing if no key has been saved or restored yet, because Restore returns on a
            // null key.
            Restore( _lastStateKey );
        }

    }
}
