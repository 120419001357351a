using QuataNex.Common.Protocols.E120;

namespace QuataNex.Common.Protocols.E133.RPT
{
	public static class RptResponseFactory
	{
		public static RptPacket BuildStatusResponse(this RptPacket rptPacket,
			Constants.RPT_STATUS_VECTORS vector, IRptComponent sender)
		{
			RptPacket p = new RptPacket(vector);
			p.Root.SenderCid = sender.Cid;
			p.RptPdu.SequenceNumber = rptPacket.RptPdu.SequenceNumber;
			p.RptPdu.SourceRptUid = sender.DefaultResponder.Uid;
			p.RptPdu.SourceEndPoint = rptPacket.RptPdu.DestinationEndPoint;
			// A request sent to the broadcast endpoint 0xFFFF is answered from the null endpoint,
			// since a reply cannot come from broadcast.
			if (p.RptPdu.SourceEndPoint == Constants.BROADCAST_ENDPOINT) p.RptPdu.SourceEndPoint = Constants.NULL_ENDPOINT;
			p.RptPdu.DestinationRptUid = rptPacket.RptPdu.SourceRptUid;
			p.RptPdu.DestinationEndPoint = rptPacket.RptPdu.SourceEndPoint;
			return p;
		}

		public static RptPacket BuildNotification(this RptPacket rptPacket,
			IRptComponent sender,
			params RdmPacket[] responses)
		{
			
			if (rptPacket.RptPdu.RptMessage is RptRequestPdu typed)
			{
				RptPacket p = new RptPacket(Constants.RPT_VECTORS.NOTIFICATION);
				p.Root.SenderCid = sender.Cid;
				p.RptPdu.SequenceNumber = rptPacket.RptPdu.SequenceNumber;
				p.RptPdu.SourceRptUid = sender.DefaultResponder.Uid;
				p.RptPdu.SourceEndPoint = rptPacket.RptPdu.DestinationEndPoint;
				if (p.RptPdu.SourceEndPoint == Constants.BROADCAST_ENDPOINT) p.RptPdu.SourceEndPoint = Constants.NULL_ENDPOINT;
				// The original command is echoed first, then the responses, in every notification.
				if (typed.Command.RdmData.IsSet)
				{
					// 7.4.2.3.4 Set Commands. RPT Responders and Controllers SHALL always 
					// send set notifications to "all" controllers.
					p.RptPdu.DestinationRptUid = Constants.RptAllControllers;
					p.RptPdu.DestinationEndPoint = Constants.NULL_ENDPOINT;  // Set notification _always_
					// goes to the null endpoint.
				}
				else
				{
					// 7.4.2.3.5 GET and DISCOVERY Commands. RPT Responders and Controllers SHALL
					// always send get responses and discovery responses directly to the RPT 
					// Controller that sent the original command in unicast.					
					p.RptPdu.DestinationRptUid = rptPacket.RptPdu.SourceRptUid;
					p.RptPdu.DestinationEndPoint = rptPacket.RptPdu.SourceEndPoint;
				}
			
				var notification = p.RptPdu.RptMessage as RptNotificationPdu;
				notification.Commands.Add(typed.Command);
				foreach (var response in responses)
				{
					notification.Commands.Add(new RptCommandPdu(response));
				}

				return p;
			}
			else
			{
				// Returns null for anything that is not a request, and callers pass that result
				// straight on.
				return null;
			}
			
		}
		
			
		public static RptPacket BuildUnsolicitedNotification(
			IRptComponent sender,
			ushort EndpointID,
			params RdmPacket[] responses)
		{
			RptPacket p = new RptPacket(Constants.RPT_VECTORS.NOTIFICATION);
			p.Root.SenderCid = sender.Cid;
			// Unsolicited notifications use sequence number 0 because they answer no request.
			p.RptPdu.SequenceNumber = 0x00000000;
			p.RptPdu.SourceRptUid = sender.DefaultResponder.Uid;
			p.RptPdu.SourceEndPoint = EndpointID;
			// 7.4.2.3.4 Set Commands. RPT Responders and Controllers SHALL always 
			// send set notifications to "all" controllers.
			p.RptPdu.DestinationRptUid = Constants.RptAllControllers;
			p.RptPdu.DestinationEndPoint = Constants.NULL_ENDPOINT;  // Set notification _always_
			// goes to the null endpoint.
			
			var notification = p.RptPdu.RptMessage as RptNotificationPdu;
			foreach (var response in responses)
			{
				notification.Commands.Add(new RptCommandPdu(response));
			}
			
			return p;
		}	
	}
}
