using System;
using System.Linq;
using QuataNex.Common.Ticks;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.E133.RPT
{
	/// <summary>
	/// RPT Port Implementation class for traditional, physical endpoints. 
	/// </summary>
	public class RptEndpoint : ARptEndpoint
	{
		private Constants.EndpointType _endpointType { get; }
		 
		private enum queuedMessageState 
		{
		    /// <summary> Currently not processing a response from any endpoint.</summary>
		    IDLE,
		    /// <summary> Awaiting for a response from an endpoint.</summary>
		    WAITING_FOR_REPLY,
		    /// <summary> Overflow condition</summary>
		    OVERFLOW,
		    /// <summary> Message Processing complete, safe to discard.</summary>
		    COMPLETE
		}
		
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="endpointID">A unique ID for this endpoint</param>
		/// <param name="gateway">The RPT device that owns this endpoint.</param>
		/// <param name="endpointType">Can't imagine why this would ever be used by a user.</param>
		public RptEndpoint(
			UInt16 endpointID,
			RptGateway gateway,
			Constants.EndpointType endpointType = Constants.EndpointType.PHYSICAL)
			: base(endpointID, gateway)
		{
			// IDs above 63999 are refused, which also keeps physical ports out of the 0xFA00 to
			// 0xFFFE range that the store rejects.
			if (endpointID == Constants.NULL_ENDPOINT) throw 
				new ArgumentException("Endpoint ID can not be null for a physical port.");
			else if (endpointID == Constants.BROADCAST_ENDPOINT) throw
				new ArgumentException("Endpoint ID can not be the broadcast ID for a physical port.");
			else if (endpointID > 63999) throw 
				new ArgumentException($"Endpoint {endpointID} outside of range.");

			_endpointType = endpointType;
			if( endpointType == Constants.EndpointType.PHYSICAL)
			{
				// Only physical endpoints start with RDM enabled; other types start with it off.
				RdmEnabled = true;
			}
		}
		
		/// <summary>
		/// The type of endpoint this object is managing.
		/// </summary>
		public override Constants.EndpointType EndpointType { get { return _endpointType; } }


		/// <see cref="ARptEndpoint.SetIdentifying"/> 
		public override void SetIdentifying(bool identify)
		{
			IsIdentifying = identify;
		}

		/// <see cref="ARptEndpoint.SetLabel"/>
		public override void SetLabel(string label)
		{
			Label = label;
		}

		/// <see cref="ARptEndpoint.SetRdmEnabled"/>
		public override void SetRdmEnabled(bool enable)
		{
			this.RdmEnabled = enable;
		}

		#region Background Tasks

		/// <summary>
		/// Background discover timer. By default, this is a 10 second interval.
		/// </summary>
		TickTimer backgroundDiscoveryTimer = TickTimer.NewTimerInSeconds(10);
		/// <summary>
		/// Queued message poll timer. By default, this is a 1 second interval.
		/// </summary>
		TickTimer backgroundQueueMessage = TickTimer.NewTimerInSeconds(1);
		/// <summary>
		/// Queued Message state machine
		/// </summary>
		queuedMessageState qmState = queuedMessageState.IDLE; 
		/// <summary>
		/// Index of the responder that is polled for queued messages.
		/// </summary>
		int responderPtr;
		/// <summary>
		/// State timeout timer.
		/// </summary>
		TickTimer qmTimeout = TickTimer.NewTimerInMilliseconds(500);
		
		/// <summary>
		/// Async background task. Automatically discovers UIDs and adds them to a queue.
		/// </summary>
		/// <param name="tick"></param>
		public override void Tick(long tick)
		{
			// Discovery runs every 10 s and a queued-message poll every 1 s, each timed from the
			// tick that fired it.
			if( backgroundDiscoveryTimer.HasElapsed(tick))
			{
				backgroundDiscoveryTimer.Restart(tick);
				StartRdmDiscovery(true);	
			}
			
			if( backgroundQueueMessage.HasElapsed(tick))
			{
				backgroundQueueMessage.Restart(tick);
				GetQueuedMessages();
			}
		}

		/// <summary>
		/// Poll possible responders for a response.
		/// </summary>
		private void GetQueuedMessages()
		{
			// A reply that has not arrived after 500 ms frees the state machine so polling can
			// continue.
			if (qmState != queuedMessageState.IDLE && qmTimeout.HasElapsed())
			{
				qmState = queuedMessageState.IDLE;
			}
			
			if (qmState != queuedMessageState.IDLE)
			{
				return;
			}
			
			// Each poll moves to the next responder. Running past the end resets to -1, so after a
			// skipped cycle the next poll starts at index 0.
			responderPtr++;
			
			if (rdmDevices.Count == 0)
			{
				responderPtr = -1;
				return;
			}

			if (responderPtr >= rdmDevices.Count)
			{
				responderPtr = -1;
				return;
			}


			// Snapshot taken so the index stays valid even if discovery changes the collection.
			var rs = rdmDevices.GetAll().ToArray();
			
			var responder = rs[responderPtr];
			var ruid = responder.Uid;
			qmState = queuedMessageState.WAITING_FOR_REPLY;
			qmTimeout.Restart();
			
			responder.QueueReceivedMessage(
				new RdmPacket(ruid, RptDevice.DefaultResponder.Uid, 0, new GET_QUEUED_MESSAGE(E120.Constants.RDM_STATUS_TYPES.RDM_STATUS_ADVISORY)),
				queuedMessageReply, null);
		}

		/// <summary>
		/// Callback to the GetQueuedMessage command.
		/// </summary>
		/// <param name="response">The enqueued response</param>
		/// <param name="arg2">Nothing goes here.</param>
		private void queuedMessageReply(RdmPacket response, object arg2)
		{
			if (response == null)
			{
				qmState = queuedMessageState.IDLE;
				return;
			}

			if (!response.IsResponse)
			{
				qmState = queuedMessageState.IDLE;
				return;
			}

			if (response.Payload is RDM_NACK_REASON)
			{
				qmState = queuedMessageState.IDLE;
				return;
			}

			switch (response.ResponseType)
			{
				case E120.Constants.RDM_RESPONSE_TYPE.ACK:
					if (response.Payload is GET_RESPONSE_STATUS_MESSAGES statusMsg)
					{
						// An empty status-message response means nothing is queued and is not
						// forwarded.
						if (statusMsg.StatusMessage.Count() != 0)
						{
							RptDevice.DefaultResponder.SendUnsolicitedRdmMessage(response, EndpointID);
						}
					}
					else
					{
						RptDevice.DefaultResponder.SendUnsolicitedRdmMessage(response, EndpointID);
					}

					qmState = queuedMessageState.IDLE;
					break;
				case E120.Constants.RDM_RESPONSE_TYPE.ACK_TIMER:
					qmState = queuedMessageState.IDLE;
					RptDevice.DefaultResponder.Log.Error(
						new NotImplementedException(
							$"ACK_TIMER has not been implemented for this RPT Device yet."));
					break;
				case E120.Constants.RDM_RESPONSE_TYPE.NACK_REASON:
					qmState = queuedMessageState.IDLE;
					var nr = (RDM_NACK_REASON)response.Payload;
					RptDevice.DefaultResponder.Log.Info(
						$"Responder NACK'd queued message with reason code: 0x{nr.ReasonCode:x4}");
					break;
				case E120.Constants.RDM_RESPONSE_TYPE.ACK_OVERFLOW:
					qmState = queuedMessageState.IDLE;
					RptDevice.DefaultResponder.Log.Error(
						new NotImplementedException(
							$"ACK_OVERFLOW has not been implemented for this RPT Device yet."));
					break;
				default: break;
			}
		}
		#endregion
		
	}
}
