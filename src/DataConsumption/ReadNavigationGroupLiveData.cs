/*
 * Fetches one live point, by system, navigation group and mnemonic, through a client made for this
 * call alone, and turns any failure into a ServiceAccessException that keeps the original as its
 * inner exception.
 */
using System;
using System.ServiceModel;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.BusinessDomains.SystemObjectProperties;
using Reliable.Communications.WCF.Proxies.NavigationGroups;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataConsumption
{
	public class ReadNavigationGroupLiveData : IReadNavigationGroupLiveData
	{
		private readonly INavigationGroupsLiveDataClientFactory clientProvider;

		public ReadNavigationGroupLiveData(INavigationGroupsLiveDataClientFactory clientProvider)
		{
			this.clientProvider = clientProvider;
		}
		
		public ILivePointData GetSinglePointFromNavGroup(int systemId, int navGroupId, String mnemonic)
		{
			var liveData = clientProvider.Get();

			try
			{
				var getSinglePointFromNavGroupResult = liveData.GetSinglePointFromNavGroup(systemId, navGroupId, mnemonic);

				// Close sits inside the try, so if closing fails after a good call, the client is
				// aborted and the error is still wrapped.
				liveData.Close();

				return getSinglePointFromNavGroupResult;
			}
			catch (FaultException fax)
			{
				liveData.Abort();
				throw new ServiceAccessException("Unable access live data at GetSinglePointFromNavGroup", fax);
			}
			catch (Exception e)
			{
				liveData.Abort();
				throw new ServiceAccessException("Unable access live data at GetSinglePointFromNavGroup", e);
			}
		}
	}
}
