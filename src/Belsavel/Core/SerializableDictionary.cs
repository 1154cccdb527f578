/*
 * Dictionary that Unity can serialize by mirroring its contents into two serialized arrays.
 * Contents go into the arrays before serialization and are rebuilt from them after
 * deserialization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belsavel.Core
{
	[Serializable]
	public class SerializableDictionary<K, V> : Dictionary<K, V>, ISerializationCallbackReceiver
	{
		[SerializeField]
		private K[] _keys;
		[SerializeField]
		private V[] _values;

		public void OnBeforeSerialize()
		{
			this.CopyTo(out _keys, out _values);
		}

		public void OnAfterDeserialize()
		{
			// Clearing first stops entries left from earlier contents from surviving alongside the
			// deserialized ones.
			Clear();
			this.CopyFrom(_keys, _values);
		}
	}
}
