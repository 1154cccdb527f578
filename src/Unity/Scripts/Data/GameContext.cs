/*
 * Holds the top-level game context and records each value set through its tracked property setters
 * in DeserializedProperties, keyed by property name. Deserialization starts with a new dictionary
 * and an unfrozen message, then freezes it, so later setter calls throw. Patch lifts the freeze
 * only while the base patch runs. The plain fields contentCdnVersion and cdnVersion skip this
 * tracking.
 */
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;
using Belsavel.Core.Protobuf;
using System;

namespace Belsavel.Core.GameContext
{
	[System.Serializable]
	[ProtoBuf.ProtoContract]
	public class GameContextMessage : ProtobufMessage
	{	
		public GameContextMessage()
		{
			DeserializedProperties = new Dictionary<string, object>();
		}
		
		[SerializeField]
		private string _systemDataVersion;
		[ProtoBuf.ProtoMember(1, Name = "systemDataVersion")]
		public string SystemDataVersion
		{
			get { return _systemDataVersion; }
			set { setProperty("SystemDataVersion", delegate { _systemDataVersion = value;}, value); }
		}
		
		[ProtoBuf.ProtoMember(2)]
		public string contentCdnVersion;
		
		[ProtoBuf.ProtoMember(3)]
		public string cdnVersion;
		
		[SerializeField]
		private uint _changeEventVersion;
		[ProtoBuf.ProtoMember(4, Name = "changeEventVersion")]
		[System.ComponentModel.DefaultValue(0)]
		public uint ChangeEventVersion
		{
			get { return _changeEventVersion; }
			set { setProperty("ChangeEventVersion", delegate { _changeEventVersion = value;}, value); }
		}
		
		[SerializeField]
		private string _systemDataPatchId;
		[ProtoBuf.ProtoMember(13, Name = "systemDataPatchId")]
		public string SystemDataPatchId
		{
			get { return _systemDataPatchId; }
			set { setProperty("SystemDataPatchId", delegate { _systemDataPatchId = value;}, value); }
		}
		
		public Dictionary<string, object> DeserializedProperties { get; private set; }
		private bool _frozen = false;
		
		/// <summary>
		/// Checks the frozen flag before running the setter, so a rejected write changes neither
		/// the field nor the dictionary. Otherwise it stores the value under propertyName through
		/// the Update extension.
		/// </summary>
		private void setProperty(string propertyName, Action setter, object value)
		{
			if (_frozen)
			{
				throw new System.InvalidOperationException("External modification of GameContext is not allowed.");
			}
			setter();
			((IDictionary<string, object>)DeserializedProperties).Update(propertyName, value);
		}
		
		[ProtoBeforeDeserialization]
		void BeforeDeserialization()
		{
			//clear out our current copy of deserialized properties
			DeserializedProperties = new Dictionary<string, object>();
			_frozen = false;
		}

		[ProtoAfterDeserialization]
		void AfterDeserialization()
		{
			// now we're ready to read our updated values
			_frozen = true;
		}

		protected override void Patch(ProtobufMessage patchMessage)
		{
			// allow patching if this message has already been marked frozen
			_frozen = false;

			// Any tracked setter that the base patch calls would throw here if the message were
			// still frozen.
			base.Patch(patchMessage);

			_frozen = true;
		}
		
		public void ClearDeserializedProperties()
		{
			// Empties the tracked entries but leaves the fields and the frozen flag unchanged.
			DeserializedProperties.Clear();
		}
	}
}
