namespace Reliable.Communications.WCF.Proxies.NavigationGroups
{
	/// <summary>
	/// Gives a client of the live-data service.
	/// </summary>
	public interface INavigationGroupsLiveDataClientFactory
	{
		NavigationGroupsLiveDataClient Get();
	}
}
