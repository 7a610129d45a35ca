/*
 * Defines the operations for one navigation group that the service layer forwards calls to. They
 * cover registering and reloading live point data, and reading cached points either for renderers
 * or by mnemonic. They also cover writing point values and polling the status of those writes
 * under a caller-supplied process id.
 */
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.Communications.WCF.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataCollection
{
    public interface INavigationGroupManager
    {
        void Close();

        Task<IDictionary<int, IList<PRPointDataContract>>> GetPointsForRendererByRange(RendererType rendererIdentity, DateTime rangeStart);

        PRPointDataContract GetSinglePointFromNavGroup(int systemId, string mnemonic);

        Task RebuildLiveDataRegistration();

        Task Refresh();

        Task RefreshSystem(int systemId);

        void SetPoints(int systemId, IEnumerable<PRPointDataContract> points, string processId);

        IEnumerable<PRPointDataContract> SetPointsStatus(int systemId, string processId);
    }
}
