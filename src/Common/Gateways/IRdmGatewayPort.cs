namespace QuataNex.Common
{
	/// <summary>
	/// A gateway port that discovers and talks to RDM responders.
	/// </summary>
	public interface IRdmGatewayPort
	{
		bool RdmEnabled { get; }
		void StartRdmDiscovery(bool background);
		int CountDiscoveredUIDs();
	}
}
