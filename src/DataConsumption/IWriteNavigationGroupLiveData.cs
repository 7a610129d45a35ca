using System;
using System.Collections.Generic;
using Reliable.BusinessDomains.SystemObjectProperties;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataConsumption
{
	/// <summary>
	/// Writes set-points of a navigation group and reports on a write by its process id.
	/// </summary>
	public interface IWriteNavigationGroupLiveData
	{
		void SetPoints(int systemId, int navGroupId, IEnumerable<ILivePointData> points, String processId);

		IEnumerable<ILivePointData> SetPointsStatus(int systemId, int navGroupId, String processId);
	}
}
