using System;

namespace QuataNex.Common.Protocols.ArtNet
{
    /// <summary>
    /// Turns a UDP payload on port 6454 into the Art-Net packet class for its op code.
    /// </summary>
    public static class PayloadFactory
    {
        /// <summary>
        /// Returns null for anything that is not a readable Art-Net packet of a supported op code.
        /// The op code is set whenever the header is present, even if reading then fails.
        /// </summary>
        public static ArtNetPacket ArtNet_Parser(byte[] data, out Constants.OpCodes opCode)
        {
            opCode = Constants.OpCodes.INVALID;
            if (data == null || data.Length < Constants.Art_Net_Min_Packet_Length)
                return null;
            if (BitConverter.ToInt64(data, 0) != Constants.Art_Net_ID)
                return null;

            opCode = (Constants.OpCodes)BitConverter.ToUInt16(data, 8);

            ArtNetPacket packet;
            switch (opCode)
            {
                case Constants.OpCodes.OpPoll: packet = new ArtNet_ArtPoll(); break;
                case Constants.OpCodes.OpPollReply: packet = new ArtNet_ArtPollReply(); break;
                case Constants.OpCodes.OpDmx: packet = new ArtNet_ArtDmx(); break;
                case Constants.OpCodes.OpAddress: packet = new ArtNet_ArtAddress(); break;
                case Constants.OpCodes.OpIpProg: packet = new ArtNet_ArtIpProg(); break;
                case Constants.OpCodes.OpIpProgReply: packet = new ArtNet_ArtIpProgReply(); break;
                case Constants.OpCodes.OpCommand: packet = new ArtNet_ArtCommand(); break;
                case Constants.OpCodes.OpDiagData: packet = new ArtNet_ArtDiagnostics(); break;
                case Constants.OpCodes.OpInput: packet = new ArtNet_ArtInput(); break;
                case Constants.OpCodes.OpTodRequest: packet = new ArtNet_ArtTodRequest(); break;
                case Constants.OpCodes.OpTodData: packet = new ArtNet_ArtTodData(); break;
                case Constants.OpCodes.OpTodControl: packet = new ArtNet_ArtTodControl(); break;
                case Constants.OpCodes.OpRdm: packet = new ArtNet_ArtRdm(); break;
                default: return null;
            }

            try
            {
                packet.ReadPacket(new EthernetBinaryReader(data));
                return packet;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
