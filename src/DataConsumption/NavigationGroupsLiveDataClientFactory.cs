/*
 * Each Get call builds a new NavigationGroupsLiveDataClient, so every caller owns, closes or
 * aborts its own client.
 */
using Reliable.Communications.WCF.Proxies;
using Reliable.Communications.WCF.Proxies.NavigationGroups;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataConsumption
{
	public class NavigationGroupsLiveDataClientFactory : INavigationGroupsLiveDataClientFactory
	{
		public NavigationGroupsLiveDataClientFactory()
		{
		}

		public NavigationGroupsLiveDataClient Get()
		{
			return new NavigationGroupsLiveDataClient();
		}
	}
}
