/*
 * Per-type singleton mapping Unity object names to objects, for lookup by name.
 */
using System.Collections.Generic;

namespace Belsavel.Core
{
	public class Registry<T> where T : UnityEngine.Object
	{
		private static Registry<T> _instance;

		public static Registry<T> Instance
		{
			get
			{
				if( _instance == null )
				{
					_instance = new Registry<T>();
				}
				return _instance;
			}
		}

		private Dictionary<string, T> _namedObjects = new Dictionary<string, T>();

		public void Register( T unregisteredObject )
		{
			// Keyed by the name at registration time; a later object with the same name replaces
			// the earlier one.
			_namedObjects[unregisteredObject.name] = unregisteredObject;
		}

		public void Unregister( T registeredObject )
		{
			T namedObject;
			// Removes the entry only if it still refers to this object, so unregistering a
			// replaced object leaves its replacement registered.
			if( _namedObjects.TryGetValue( registeredObject.name, out namedObject ) && namedObject == registeredObject )
			{
				_namedObjects.Remove( registeredObject.name );
			}
		}

		public T NamedObject( string objectName )
		{
			T namedObject;
			// Destroyed objects compare equal to null, so a stale entry is reported as missing.
			if( _namedObjects.TryGetValue( objectName, out namedObject ) && namedObject != null )
			{
				return namedObject;
			}
			return null;
		}
	}
}
