/*
 * Defines the WCF contract that the client proxy calls through its channel. All eight operations
 * are plain request-reply, so any asynchrony is added on the client side.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.Communications.WCF.Contracts;

namespace Reliable.Communications.WCF.Proxies.NavigationGroups
{
	/// <summary>
	/// The operations of the live-data service. They are synchronous on the wire.
	/// </summary>
	[ServiceContract]
	public interface INavigationGroupsLiveData
	{
		[OperationContract]
		void DeleteNavGroup(int navGroupId);

		/// <summary>
		/// The tests show the range excludes its start: a point whose LastUpdated equals rangeStart
		/// is left out, and one tick earlier brings it in.
		/// </summary>
		[OperationContract]
		IDictionary<int, IList<PRPointDataContract>> GetPointsForRendererByRange(int groupId, RendererType rendererIdentity, DateTime rangeStart);

		[OperationContract]
		PRPointDataContract GetSinglePointFromNavGroup(int systemId, int navGroupId, string mnemonic);

		[OperationContract]
		void RebuildLiveDataRegistration(int groupId);

		[OperationContract]
		void Refresh(int navGroupId);

		[OperationContract]
		void RefreshSystem(int systemId);

		[OperationContract]
		void SetPoints(int systemId, int navGroupId, IEnumerable<PRPointDataContract> points, string processId);

		/// <summary>
		/// The tests show a status can be read once: a second request for the same process id comes
		/// back empty, and an empty process id gives null.
		/// </summary>
		[OperationContract]
		IEnumerable<PRPointDataContract> SetPointsStatus(int systemId, int navGroupId, string processId);
	}
}
