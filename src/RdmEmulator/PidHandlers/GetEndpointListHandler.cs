/*
 * Answers the RDM endpoint parameters of a device that exposes an endpoint collection: GET of the
 * endpoint list and of the responders on one endpoint, and GET and SET of an endpoint's universe
 * and mode. Each handler binds one command class and PID through the base constructor and keeps
 * the device as IDefaultEndpointResponder to reach its Endpoints. The two list handlers split long
 * lists across ACK_OVERFLOW replies and use the root device's AckOverflowCounter as the page
 * index, so each repeated request returns the next slice. The per-endpoint handlers follow one
 * pattern: a payload of another type gets null, and endpoint ID 0 or an unknown or non-sACN
 * endpoint gets an ENDPOINT_NUMBER_INVALID NACK.
 */
using System;
using System.Linq;
using QuataNex.Common.Protocols.E120;
using static QuataNex.Common.Protocols.E120.Constants;
using QuataNex.Common.Protocols.E120.Payloads;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.Common.Protocols;

namespace QuataNex.RdmEmulator.PidHandlers
{
    /// <summary>
    /// Builds the ENDPOINT_LIST reply from the device's endpoints, one page per request when the
    /// list needs ACK_OVERFLOW.
    /// </summary>
    class GetEndpointListHandler : AHandler
    {
        /// <summary>
        /// Same object as the base Device, held under the interface that exposes Endpoints.
        /// </summary>
        IDefaultEndpointResponder defaultResponder;

        public GetEndpointListHandler(IDefaultEndpointResponder device) : base(RDM_COMMAND_CLASS.GET, RDM_PID.ENDPOINT_LIST, device, false, false) {
            defaultResponder = device;
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            // Page index of the current overflow stream, where 0 means this reply is the first
            // page; this method only reads the counter and never advances it.
            int overflowCounter = Device.RootDevice.AckOverflowCounter;


            byte numOfEndpointsToSend = 0;
            // Page size. The single-reply path also casts the count to byte, which holds because
            // that path is only taken for 75 or fewer endpoints.
            int maxEntriesPerSignalResponse = 75;

            GET_RESPONSE_ENDPOINT_LIST response;
            RDM_RESPONSE_TYPE responseType = RDM_RESPONSE_TYPE.ACK;

            // Sorting by EndpointID gives every page request the same order, so page N continues
            // exactly where page N-1 ended as long as the set is unchanged between requests.
            var endPoints =
                defaultResponder.Endpoints.GetAll().OrderBy((ep) => ep.EndpointID).ToArray();  

            // If the list is long enough to need ACK overflows, we need to send
            // it with ACK overflows.
            // We can fit 75 endpoint IDs per packet.
            if (endPoints.Count() > maxEntriesPerSignalResponse) {

                // Are we sending the first packet of the ACK stream.
                bool first = overflowCounter == 0;


                // How many endpoints were sent in the previous packets.
                int offset = Device.RootDevice.AckOverflowCounter * maxEntriesPerSignalResponse;
                // Calculate how many endpoints are left.
                int remainingEndpoints = endPoints.Length - offset;

                // Example with 160 endpoints: counter 0 gives offset 0 and 160 left, clamped to 75
                // with ACK_OVERFLOW; counter 1 gives offset 75 and 85 left, again 75; counter 2
                // gives offset 150 and 10 left, sent as a plain ACK that ends the stream.
                if (remainingEndpoints > maxEntriesPerSignalResponse)
                {
                    responseType = RDM_RESPONSE_TYPE.ACK_OVERFLOW;
                    remainingEndpoints = maxEntriesPerSignalResponse;
                }

                // Keeps the full sorted list so endPoints can be rebound to just this page, which
                // the shared fill loop below reads from index 0.
                var endPointsToSend = endPoints;
                endPoints = new ARptEndpoint[remainingEndpoints];
                for (int i = 0; i < remainingEndpoints; i++)
                {
                    endPoints[i] = endPointsToSend[offset + i];
                }
                numOfEndpointsToSend = (byte)remainingEndpoints;

                // The first flag and the list change number are only set on page one, so later
                // pages carry entries only.
                response = new GET_RESPONSE_ENDPOINT_LIST(first, numOfEndpointsToSend);
                if (first)
                {
                    response.ListChangeNumber = defaultResponder.Endpoints.LastChangeNumber;
                }


            }
            else
            {
                // Otherwise, everything fits in one ACK packet.
                numOfEndpointsToSend = (byte)endPoints.Count();
                // Always a first-and-only reply, so the change number is included; an empty
                // collection yields a reply with zero entries.
                response = new GET_RESPONSE_ENDPOINT_LIST(true, numOfEndpointsToSend);

                response.ListChangeNumber = defaultResponder.Endpoints.LastChangeNumber;
            }

            // Both paths meet here: endPoints now holds exactly numOfEndpointsToSend entries in ID
            // order, and each is written as its ID and its type cast to a byte.
            for (uint i = 0; i < numOfEndpointsToSend; i++)
            {
                response.EndpointData[i] = new Tuple<ushort, byte>(endPoints[i].EndpointID, (byte)endPoints[i].EndpointType);
            }

            return new RdmResponseInfo(rdmPacket, response, responseType);
        }
    }

    /// <summary>
    /// Lists the responder UIDs in one endpoint's TableOfDevices, paged 37 per reply with the same
    /// ACK_OVERFLOW scheme as the endpoint list.
    /// </summary>
    class GetEndpointResponderHandler : AHandler
    {
        IDefaultEndpointResponder defaultResponder;

        public GetEndpointResponderHandler(IDefaultEndpointResponder device) : base(RDM_COMMAND_CLASS.GET, RDM_PID.ENDPOINT_RESPONDERS, device, false, false)
        {
            defaultResponder = device;
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {

            // A payload of another type gets no reply at all rather than a NACK.
            GET_ENDPOINT_RESPONDERS getResponders = rdmPacket.Payload as GET_ENDPOINT_RESPONDERS;

            if (getResponders == null)
                return null;

            int overflowCounter = Device.RootDevice.AckOverflowCounter;


            byte numOfRespondersToSend = 0;
            int maxRespondersPerResponse = 37;

            GET_RESPONSE_ENDPOINT_RESPONDERS response;
            RDM_RESPONSE_TYPE responseType = RDM_RESPONSE_TYPE.ACK;

            // Endpoint 0 is refused before lookup, and so are IDs that the collection indexer does
            // not resolve.
            if(getResponders.EndpointId == 0)
                return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);

            var endpoint = defaultResponder.Endpoints[getResponders.EndpointId];

            if (endpoint == null)
                return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);


            // Unlike the endpoint list, these UIDs are paged in the table's own order without
            // sorting.
            var responders = 
                endpoint.TableOfDevices;

            

            // If the list is long enough to need ACK overflows, we need to send
            // it with ACK overflows.
            // We can fit 37 UIDs per packet.
            if (responders.Count() > maxRespondersPerResponse)
            {

                // Are we sending the first packet of the ACK stream.
                bool first = overflowCounter == 0;

                // How many responders were sent in the previous packets.
                int offset = Device.RootDevice.AckOverflowCounter * maxRespondersPerResponse;
                // Calculate how many responders are left.
                int remainingResponders = responders.Length - offset;

                // Example with 80 UIDs: counters 0 and 1 each send 37 with ACK_OVERFLOW; counter 2
                // has offset 74 and sends the last 6 as ACK.
                if (remainingResponders > maxRespondersPerResponse)
                {
                    responseType = RDM_RESPONSE_TYPE.ACK_OVERFLOW;
                    remainingResponders = maxRespondersPerResponse;
                }

                var respondersToSend = responders;
                responders = new RdmUid[remainingResponders];
                for (int i = 0; i < remainingResponders; i++)
                {
                    responders[i] = respondersToSend[offset + i];
                }
                numOfRespondersToSend = (byte)remainingResponders;

                // Endpoint ID and UID change number go only into the first page of an overflow
                // stream.
                response = new GET_RESPONSE_ENDPOINT_RESPONDERS(first, numOfRespondersToSend);
                if (first)
                {
                    response.ListChangeNumber = endpoint.UIDLastChangeNumber;
                    response.EndpointID = getResponders.EndpointId;
                }


            }
            else
            {
                // Otherwise, everything fits in one ACK packet.
                numOfRespondersToSend = (byte)responders.Count();
                response = new GET_RESPONSE_ENDPOINT_RESPONDERS(true, numOfRespondersToSend);
                response.ListChangeNumber = endpoint.UIDLastChangeNumber;
                response.EndpointID = getResponders.EndpointId;

            }

            for (uint i = 0; i < numOfRespondersToSend; i++)
            {
                response.ResponderUids[i] = responders[i];
            }

            return new RdmResponseInfo(rdmPacket, response, responseType);
        }
    }

    /// <summary>
    /// Reports the universe an sACN endpoint is patched to. The same response object is reused, and
    /// only its ID and universe are overwritten per request.
    /// </summary>
    class GetEndpointToUniverseHandler : AHandler
    {
        IDefaultEndpointResponder defaultResponder;
        GET_RESPONSE_ENDPOINT_TO_UNIVERSE response = new GET_RESPONSE_ENDPOINT_TO_UNIVERSE();

        public GetEndpointToUniverseHandler(IDefaultEndpointResponder device) : base(RDM_COMMAND_CLASS.GET, RDM_PID.ENDPOINT_TO_UNIVERSE, device, false, false)
        {
            defaultResponder = device;
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            RDM_RESPONSE_TYPE responseType = RDM_RESPONSE_TYPE.ACK;

            GET_ENDPOINT_TO_UNIVERSE getUniverse = rdmPacket.Payload as GET_ENDPOINT_TO_UNIVERSE;

            if (getUniverse == null)
                return null;

            if (getUniverse.EndpointId == 0)
                return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);

            // The endpoint must both exist and be an RptSAcnEndpoint; an endpoint of any other
            // type gets the same invalid-number NACK as a missing one.
            if (defaultResponder.Endpoints.Contains(getUniverse.EndpointId))
            {
                RptSAcnEndpoint endpoint = defaultResponder.Endpoints[getUniverse.EndpointId] as RptSAcnEndpoint;

                if (endpoint != null)
                {
                    response.EndpointId = getUniverse.EndpointId;
                    // Unpatched reports 0, standard reports the endpoint's Universe, and composite
                    // or any unlisted mode reports 0xFFFF.
                    switch (endpoint.E1_31Mode)
                    {
                        case RptSAcnEndpoint.E1_31EndpointMode.Unpactched:
                            response.Universe = 0;
                            break;
                        case RptSAcnEndpoint.E1_31EndpointMode.Standard_Universe:
                            response.Universe = endpoint.Universe;
                            break;
                        case RptSAcnEndpoint.E1_31EndpointMode.Composite_Universe:
                            response.Universe = 0xFFFF;
                            break;
                        default:
                            response.Universe = 0xFFFF;
                            break;
                    }
                    return new RdmResponseInfo(rdmPacket, response, responseType);
                }
                    return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);
            }
            return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);
        }
    }

    /// <summary>
    /// Patches an sACN endpoint to a new universe after the same endpoint checks as the GET
    /// handler.
    /// </summary>
    class SetEndpointToUniverseHandler : AHandler
    {
        IDefaultEndpointResponder defaultResponder;
        SET_RESPONSE_ENDPOINT_TO_UNIVERSE response = new SET_RESPONSE_ENDPOINT_TO_UNIVERSE();

        public SetEndpointToUniverseHandler(IDefaultEndpointResponder device) : base(RDM_COMMAND_CLASS.SET, RDM_PID.ENDPOINT_TO_UNIVERSE, device, false, false)
        {
            defaultResponder = device;
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            RDM_RESPONSE_TYPE responseType = RDM_RESPONSE_TYPE.ACK;

            SET_ENDPOINT_TO_UNIVERSE getUniverse = rdmPacket.Payload as SET_ENDPOINT_TO_UNIVERSE;

            if (getUniverse == null)
                return null;

            if (getUniverse.EndpointId == 0)
                return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);

            if (defaultResponder.Endpoints.Contains(getUniverse.EndpointId))
            {
                RptSAcnEndpoint endpoint = defaultResponder.Endpoints[getUniverse.EndpointId] as RptSAcnEndpoint;

                if (endpoint != null)
                {
                    response.EndpointId = getUniverse.EndpointId;

                    // Values above 63999 are refused without changing the endpoint; 63999 itself
                    // is accepted and passed to SetUniverse.
                    if(getUniverse.Universe > 63999)
                        return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                    endpoint.SetUniverse(getUniverse.Universe);
                    
                    // The ACK echoes only the endpoint ID, which was set before the range check.
                    return new RdmResponseInfo(rdmPacket, response, responseType);
                }
                return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);
            }
            return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);
        }
    }

    /// <summary>
    /// Reads an sACN endpoint's current mode into a reused response.
    /// </summary>
    class GetEndpointModeHandler : AHandler
    {
        IDefaultEndpointResponder defaultResponder;
        GET_RESPONSE_ENDPOINT_MODE response = new GET_RESPONSE_ENDPOINT_MODE();

        public GetEndpointModeHandler(IDefaultEndpointResponder device) : base(RDM_COMMAND_CLASS.GET, RDM_PID.ENDPOINT_MODE, device, false, false)
        {
            defaultResponder = device;
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            RDM_RESPONSE_TYPE responseType = RDM_RESPONSE_TYPE.ACK;

            GET_ENDPOINT_MODE request = rdmPacket.Payload as GET_ENDPOINT_MODE;

            if (request == null)
                return null;

            if (request.EndpointId == 0)
                return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);

            if (defaultResponder.Endpoints.Contains(request.EndpointId))
            {
                RptSAcnEndpoint endpoint = defaultResponder.Endpoints[request.EndpointId] as RptSAcnEndpoint;

                if (endpoint != null)
                {
                    response.EndpointId = request.EndpointId;
                    response.EndpointMode = endpoint.Mode; 
                    return new RdmResponseInfo(rdmPacket, response, responseType);
                }
                    return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);
            }
            return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);
        }
    }

    /// <summary>
    /// Changes an sACN endpoint's mode after the same endpoint checks as the other per-endpoint
    /// handlers.
    /// </summary>
    class SetEndpointModeHandler : AHandler
    {
        IDefaultEndpointResponder defaultResponder;
        SET_RESPONSE_ENDPOINT_MODE response = new SET_RESPONSE_ENDPOINT_MODE();

        public SetEndpointModeHandler(IDefaultEndpointResponder device) : base(RDM_COMMAND_CLASS.SET, RDM_PID.ENDPOINT_MODE, device, false, false)
        {
            defaultResponder = device;
        }

        public override RdmResponseInfo ProcessMessage(RdmPacket rdmPacket)
        {
            RDM_RESPONSE_TYPE responseType = RDM_RESPONSE_TYPE.ACK;

            SET_ENDPOINT_MODE request = rdmPacket.Payload as SET_ENDPOINT_MODE;

            if (request == null)
                return null;

            if (request.EndpointId == 0)
                return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);

            if (defaultResponder.Endpoints.Contains(request.EndpointId))
            {
                RptSAcnEndpoint endpoint = defaultResponder.Endpoints[request.EndpointId] as RptSAcnEndpoint;

                if (endpoint != null)
                {

                    // The raw byte is checked first, so values above 2 get DATA_OUT_OF_RANGE
                    // before the typed mode is compared.
                    if(request.EndpointModeRaw > 2)
                        return Nack(rdmPacket, RDM_NACK_REASONS.DATA_OUT_OF_RANGE);

                    // NOTE: This code does not supported dynamically changing the mode of an endpoints between input and output.
                    // It's possible, but for now we will assume that Input endpoints are input-only and output endpoints are output-only.
                    if (request.EndpointMode == QuataNex.Common.Protocols.E133.RPT.Constants.EndpointMode.INPUT)
                        return Nack(rdmPacket, RDM_NACK_REASONS.ACTION_NOT_SUPPORTED);

                    // The mode is changed before the response ID is set, and the ACK carries only
                    // the endpoint ID.
                    endpoint.SetMode(request.EndpointMode);
                    response.EndpointId = request.EndpointId;


                    return new RdmResponseInfo(rdmPacket, response, responseType);

                }
                return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);
            }
            return Nack(rdmPacket, RDM_NACK_REASONS.ENDPOINT_NUMBER_INVALID);
        }
    }

}
