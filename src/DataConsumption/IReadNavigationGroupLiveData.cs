using System;
using Reliable.BusinessDomains.SystemObjectProperties;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataConsumption
{
	/// <summary>
	/// Reads a single live point of a navigation group.
	/// </summary>
	public interface IReadNavigationGroupLiveData
	{
		ILivePointData GetSinglePointFromNavGroup(int systemId, int navGroupId, String mnemonic);
	}
}
