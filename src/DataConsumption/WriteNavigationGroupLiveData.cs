/*
 * Sends point values for a system and navigation group under a process id, and fetches a set of
 * points for those same three keys. Each call uses its own client from the factory. Both methods
 * turn any failure, including one raised by Close, into ServiceAccessException carrying the
 * original exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.BusinessDomains.SystemObjectProperties;
using Reliable.Communications.WCF.Contracts;
using Reliable.Communications.WCF.Proxies.NavigationGroups;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataConsumption
{
	/// <summary>
	/// As in RendererLiveDataProvider, Close is called only on success, and a failed call gets
	/// only Abort.
	/// </summary>
	public class WriteNavigationGroupLiveData : IWriteNavigationGroupLiveData
	{
		private readonly INavigationGroupsLiveDataClientFactory clientProvider;

		public WriteNavigationGroupLiveData(INavigationGroupsLiveDataClientFactory clientProvider)
		{
			this.clientProvider = clientProvider;
		}

		public void SetPoints(int systemId, int navGroupId, IEnumerable<ILivePointData> points, String processId)
		{
			var liveData = clientProvider.Get();

			try
			{
				// Each point is cast to PRPointDataContract only when the sequence is enumerated.
				// Any ILivePointData that is not one throws InvalidCastException, which the
				// general catch aborts and wraps.
				liveData.SetPoints(systemId, navGroupId, points.Select(point => (PRPointDataContract) point), processId);

				liveData.Close();
			}
			catch (FaultException fax)
			{
				liveData.Abort();
				throw new ServiceAccessException("Unable access live data at SetPoints", fax);
			}
			catch (Exception e)
			{
				liveData.Abort();
				throw new ServiceAccessException("Unable access live data at SetPoints", e);
			}
		}
		
		public IEnumerable<ILivePointData> SetPointsStatus(int systemId, int navGroupId, String processId)
		{
			var liveData = clientProvider.Get();

			try
			{
				// The result is handed back only after Close succeeds; if Close throws, the client
				// is aborted and the result is discarded.
				var setPointsStatusResult = liveData.SetPointsStatus(systemId, navGroupId, processId);

				liveData.Close();

				return setPointsStatusResult;
			}
			catch (FaultException fax)
			{
				liveData.Abort();
				throw new ServiceAccessException("Unable access live data at SetPointsStatus", fax);
			}
			catch (Exception e)
			{
				liveData.Abort();
				throw new ServiceAccessException("Unable access live data at SetPointsStatus", e);
			}
		}
	}
}
