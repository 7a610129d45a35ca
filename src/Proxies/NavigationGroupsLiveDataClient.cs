/*
 * Wraps the service contract in a ClientBase proxy whose methods forward straight to Channel.
 * Reads, writes and deletes block the caller. Rebuild, both refreshes and the range read run the
 * blocking call on a thread-pool thread through Task.Run, so a channel failure surfaces when the
 * returned task is awaited.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.Communications.WCF.Contracts;

namespace Reliable.Communications.WCF.Proxies.NavigationGroups
{
	/// <summary>
	/// Calls the live-data service at the endpoint that the calling program's config names.
	/// </summary>
	public class NavigationGroupsLiveDataClient : ClientBase<INavigationGroupsLiveData>
	{
		/// <summary>
		/// The parameterless ClientBase constructor takes the endpoint for
		/// INavigationGroupsLiveData from the application's config file. It needs exactly one such
		/// endpoint to be configured.
		/// </summary>
		public NavigationGroupsLiveDataClient()
		{
		}

		public void DeleteNavGroup(int navGroupId)
		{
			Channel.DeleteNavGroup(navGroupId);
		}

		public Task<IDictionary<int, IList<PRPointDataContract>>> GetPointsForRendererByRange(int groupId, RendererType rendererIdentity, DateTime rangeStart)
		{
			// Returns at once: the captured arguments go to the channel call on the thread pool,
			// and its dictionary becomes the task's result.
			return Task.Run(() => Channel.GetPointsForRendererByRange(groupId, rendererIdentity, rangeStart));
		}

		public PRPointDataContract GetSinglePointFromNavGroup(int systemId, int navGroupId, string mnemonic)
		{
			return Channel.GetSinglePointFromNavGroup(systemId, navGroupId, mnemonic);
		}

		public Task RebuildLiveDataRegistration(int groupId)
		{
			return Task.Run(() => Channel.RebuildLiveDataRegistration(groupId));
		}

		public Task Refresh(int groupId)
		{
			return Task.Run(() => Channel.Refresh(groupId));
		}

		public Task RefreshSystem(int systemId)
		{
			return Task.Run(() => Channel.RefreshSystem(systemId));
		}

		public void SetPoints(int systemId, int navGroupId, IEnumerable<PRPointDataContract> points, string processId)
		{
			Channel.SetPoints(systemId, navGroupId, points, processId);
		}

		public IEnumerable<PRPointDataContract> SetPointsStatus(int systemId, int navGroupId, string processId)
		{
			return Channel.SetPointsStatus(systemId, navGroupId, processId);
		}
	}
}
