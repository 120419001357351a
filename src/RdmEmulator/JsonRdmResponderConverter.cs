using Newtonsoft.Json;
using QuataNex.Common.Protocols.E133.LLRP;
using QuataNex.Common.UI;
using QuataNex.RdmEmulator.StorageTypes;
using System;
using System.Linq;

namespace QuataNex.RdmEmulator {

	/// <summary>
	/// An implementation of <see cref="JsonConverter"/> to handle serializing RDM Responders.
	/// </summary>
	public class JsonRdmResponderConverter : JsonConverter {

		#region Methods

		/// <summary>
		/// Writes the JSON representation of the object.
		/// </summary>
		/// <param name="writer">The <see cref="JsonWriter"/> to write to.</param>
		/// <param name="value">The value.</param>
		/// <param name="serializer">The calling serializer.</param>
		public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer ) {
			// Only responders are written; any other value produces no JSON output, only a debug
			// log entry.
			if( value is ARdmResponder resp ) {
				// Serialize a concrete, instantiated RDM device
				bool compact = ( (IJsonCollapsable)resp ).IsCollapsed;
				writer.WriteStartObject();

				writer.WritePropertyName( "index" );
				writer.WriteValue( resp.DeviceIndex );

				writer.WritePropertyName( "online" );
				writer.WriteValue( resp.IsConnected );

				writer.WritePropertyName( "label" );
				writer.WriteValue( resp.Label );

				writer.WritePropertyName( "modelLabel" );
				writer.WriteValue( resp.ModelLabel );

				// Without a DeviceInfoStore shard, identifying is reported as false.
				DeviceInfoStore store = resp.GetShardData<DeviceInfoStore>();
				writer.WritePropertyName( "identifying" );
				writer.WriteValue( store?.IsIdentifying.Get() ?? false );

				// A responder implementing both interfaces gets both CID properties.
				if( resp is ILlrpResponder llrp ) {
					writer.WritePropertyName( "llrpcid" );
					writer.WriteValue( llrp.Cid.ToString() );
				}

				if( resp is IDefaultResponder nul ) {
					writer.WritePropertyName( "nullcid" );
					writer.WriteValue( nul.Cid.ToString() );
				}

				if( !compact ) {
					writer.WritePropertyName( "uid" );
					writer.WriteValue( resp.Uid.DisplayString );

					DmxAddressStore dS = resp.GetShardData<DmxAddressStore>();
					writer.WritePropertyName( "startAddress" );
					// 65535 is written when the responder has no DMX address store.
					if( dS != null ) {
						writer.WriteValue( dS?.DmxAddress.Get() );
					} else {
						writer.WriteValue( 65535 );
					}
					writer.WritePropertyName( "dmxPersonalityIndex" );
					writer.WriteValue( resp.GetCurrentPersonality().Index );
					writer.WritePropertyName( "dmxPersonalityCount" );
					writer.WriteValue( resp.PersonalityCount );

					writer.WritePropertyName( "typeName" );
					writer.WriteValue( resp.GetType().Name );

					// Raw values splice in separately serialized JSON, built with default
					// JsonConvert settings rather than the calling serializer's.
					if( resp.SubDeviceCount > 0 ) {
						writer.WritePropertyName( "subDevices" );
						writer.WriteRawValue( JsonConvert.SerializeObject( ( resp as IEmulatedRdmDevice ).SubDevices.ToArray(), Formatting.Indented ) );
					}

					if( resp.SensorCount > 0 ) {
						writer.WritePropertyName( "sensors" );
						writer.WriteRawValue( JsonConvert.SerializeObject( resp.SensorValues ) );
					}
				}

				writer.WriteEndObject();
			} else {
				// Serialize another unknown type
				Logging.MainApplicationLog.Debug( "JSON Converter for RDM Responder illegally used by type " + value.GetType().Name );
			}
			
		}

		/// <summary>
		/// Reads the JSON representation of the object.
		/// </summary>
		/// <param name="reader">The <see cref="JsonReader"/> to read from.</param>
		/// <param name="objectType">The type of the object.</param>
		/// <param name="existingValue">The existing value of object being read.</param>
		/// <param name="serializer">The calling serializer.</param>
		/// <returns>The deserialized object</returns>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer ) {
			// Reading is not supported; deserializing always yields null.
			return null;
		}

		/// <summary>
		/// Determines whether this instance can convert the specified object type.
		/// </summary>
		/// <param name="objectType">Type of the object.</param>
		/// <returns>
		///   <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
		/// </returns>
		public override bool CanConvert( Type objectType ) {
			// Exact type match, so a derived responder type does not pass this check.
			return objectType == typeof( ARdmResponder );
		}

		#endregion
	}
}
