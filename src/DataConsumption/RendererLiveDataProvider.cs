/*
 * Forwards renderer-facing live data work to the remote service, one client per call: deleting a
 * group, reading a renderer's points from a start time, rebuilding a group's registration, and
 * refreshing a group or a single system. The four async methods rethrow any failure as
 * ServiceAccessException, with the original as inner exception and the renderer, group or system
 * named in the message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.Communications.WCF.Contracts;
using Reliable.Communications.WCF.Proxies.NavigationGroups;
namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataConsumption
{
	/// <summary>
	/// Each call opens its own client, closes it on success and aborts it on any failure, so no
	/// channel outlives a single operation.
	/// </summary>
	public class RendererLiveDataProvider : IRendererLiveDataProvider
	{
		private readonly INavigationGroupsLiveDataClientFactory clientProvider;

		public RendererLiveDataProvider(INavigationGroupsLiveDataClientFactory clientProvider)
		{
			this.clientProvider = clientProvider;
		}

		public void DeleteNavGroup(int navGroupId)
		{
			var liveData = clientProvider.Get();

			try
			{
				liveData.DeleteNavGroup(navGroupId);
				liveData.Close();
			}
			catch (Exception)
			{
				// Failures stop here: the client is aborted and the exception is dropped, so a
				// caller cannot tell a failed delete from a successful one.
				liveData.Abort();
			}
		}

		public async Task<IDictionary<int, IList<PRPointDataContract>>> GetPointsForRendererByRange(int groupId, RendererType rendererIdentity, DateTime rangeStart)
		{
			var liveData = clientProvider.Get();

			try
			{
				var pointsForRenderer = await liveData.GetPointsForRendererByRange(groupId, rendererIdentity, rangeStart);
				liveData.Close();
				return pointsForRenderer;
			}
			catch (Exception e)
			{
				liveData.Abort();
				// The message starts with the renderer identity, so failures for different
				// renderers can be told apart.
				throw new ServiceAccessException($"{rendererIdentity}: Unable access live data at {nameof(GetPointsForRendererByRange)}", e);
			}
		}

		public async Task RebuildLiveDataRegistration(int groupId)
		{
			var liveData = clientProvider.Get();

			try
			{
				await liveData.RebuildLiveDataRegistration(groupId);
				// A throw from Close is caught too, so the client is still aborted and the error
				// surfaces as ServiceAccessException.
				liveData.Close();
			}
			catch (Exception e)
			{
				liveData.Abort();
				throw new ServiceAccessException($"Group {groupId}: Unable to rebuild live data registration at {nameof(RebuildLiveDataRegistration)}", e);
			}
		}

		public async Task Refresh(int groupId)
		{
			var liveData = clientProvider.Get();

			try
			{
				await liveData.Refresh(groupId);
				liveData.Close();
			}
			catch (Exception e)
			{
				liveData.Abort();
				throw new ServiceAccessException($"Unable to refresh live data for group {groupId}", e);
			}
		}

		public async Task RefreshSystem(int systemId)
		{
			var liveData = clientProvider.Get();

			try
			{
				await liveData.RefreshSystem(systemId);
				liveData.Close();
			}
			catch (Exception e)
			{
				liveData.Abort();
				throw new ServiceAccessException($"Unable refresh live data for system {systemId}", e);
			}
		}
	}
}
