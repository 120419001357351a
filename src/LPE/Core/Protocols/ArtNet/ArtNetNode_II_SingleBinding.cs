using Newtonsoft.Json;

namespace QuataNex.LPE.Core.Protocols.ArtNet
{
	/// <summary>
	/// Art-Net 2 node with a single binding (index 0) on one network stack. Only the Art-Net 3 node derives from it,
	/// and it sets up and drives its own binding.
	/// </summary>
	public abstract class ArtNetNode_II_SingleBinding : VirtualArtNetNode
	{
		protected ArtNetBinding_II binding = null;

		public ArtNetNode_II_SingleBinding(ushort ESTA, ushort OEM, bool supportWebPageConfig = false) : base(ESTA, OEM, 1, null, supportWebPageConfig)
		{ }

		[JsonProperty]
		protected ArtNetBinding_II Binding => binding;
	}
}
