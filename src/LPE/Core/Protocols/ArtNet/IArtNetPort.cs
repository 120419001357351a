namespace QuataNex.LPE.Core.Protocols.ArtNet
{
	/// <summary>
	/// Marks the input and output ports of an emulated Art-Net binding.
	/// </summary>
	public interface IArtNetPort
	{
	}
}
