using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.Communications.WCF.Contracts;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataConsumption
{
	/// <summary>
	/// Registers, refreshes and removes navigation groups, and reads the points of a renderer.
	/// </summary>
	public interface IRendererLiveDataProvider
	{
		void DeleteNavGroup(int navGroupId);

		Task<IDictionary<int, IList<PRPointDataContract>>> GetPointsForRendererByRange(int groupId, RendererType rendererIdentity, DateTime rangeStart);

		Task RebuildLiveDataRegistration(int groupId);

		Task Refresh(int groupId);

		Task RefreshSystem(int systemId);
	}
}
