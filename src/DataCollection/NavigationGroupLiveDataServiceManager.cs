/*
 * Serves the WCF live-data contract by routing each call to the manager for the given navigation
 * group, held in a concurrent dictionary keyed by group id. Managers are created only by
 * RebuildLiveDataRegistration; calls for any other unknown group return an empty result, null or
 * nothing. The asynchronous methods do the work, and the explicit interface members block on them
 * for the synchronous contract.
 */
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.Communications.WCF.Contracts;
using Reliable.Communications.WCF.Proxies.NavigationGroups;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataCollection
{
    /// <summary>
    /// Single instance mode makes WCF use this one object for every call, so the group dictionary
    /// is shared by all requests.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class NavigationGroupLiveDataServiceManager : INavigationGroupsLiveData
    {
        private readonly INavigationGroupLiveDataManagerFactory managerProvider;
        private readonly ConcurrentDictionary<int, INavigationGroupManager> navGroups = new ConcurrentDictionary<int, INavigationGroupManager>();

        public NavigationGroupLiveDataServiceManager(INavigationGroupLiveDataManagerFactory managerProvider)
        {
            this.managerProvider = managerProvider;
        }

        public void Close()
        {
            // Each manager is closed but left in the dictionary.
            foreach (INavigationGroupManager manager in navGroups.Values)
            {
                manager.Close();
            }
        }

        public void DeleteNavGroup(int navGroupId)
        {
            // The manager is removed before it is closed, so later lookups no longer find it.
            if (navGroups.TryRemove(navGroupId, out INavigationGroupManager manager))
                manager.Close();
        }

        public async Task<IDictionary<int, IList<PRPointDataContract>>> GetPointsForRendererByRange(int groupId,
            RendererType rendererIdentity, System.DateTime rangeStart)
        {
            if (navGroups.TryGetValue(groupId, out INavigationGroupManager manager))
            {
                return await manager.GetPointsForRendererByRange(rendererIdentity, rangeStart);
            }

            // An unknown group yields an empty dictionary rather than null.
            return new Dictionary<int, IList<PRPointDataContract>>();
        }

        public PRPointDataContract GetSinglePointFromNavGroup(int systemId, int navGroupId, string mnemonic)
        {
            // Null is returned for an empty mnemonic or an unknown group.
            if (string.IsNullOrEmpty(mnemonic))
            {
                return null;
            }

            PRPointDataContract pdc = null;
            if (navGroups.TryGetValue(navGroupId, out INavigationGroupManager manager))
            {
                pdc = manager.GetSinglePointFromNavGroup(systemId, mnemonic);
            }
            return pdc;
        }

        public async Task RebuildLiveDataRegistration(int groupId)
        {
            // The first rebuild for a group creates and stores its manager; later calls rebuild
            // the existing one.
            if (!navGroups.TryGetValue(groupId, out INavigationGroupManager newGroupManager))
            {
                newGroupManager = managerProvider.GetNew(groupId);
                navGroups.TryAdd(groupId, newGroupManager);
            }

            await newGroupManager.RebuildLiveDataRegistration();
        }

        public async Task Refresh(int navGroupId)
        {
            if (navGroups.TryGetValue(navGroupId, out INavigationGroupManager manager))
            {
                await manager.Refresh();
            }
        }

        public async Task RefreshSystem(int systemId)
        {
            List<Task> lstRefreshTasks = new List<Task>();
            foreach (INavigationGroupManager manager in navGroups.Values)
            {
                // Every manager's refresh is started before any is awaited, so they run
                // concurrently; WhenAll completes after all of them finish and surfaces any
                // failure.
                lstRefreshTasks.Add(manager.RefreshSystem(systemId));
            }
            await Task.WhenAll(lstRefreshTasks);
        }

        public void SetPoints(int systemId, int navGroupId, IEnumerable<PRPointDataContract> points, string processId)
        {
            // Writes without a process id are dropped, since their status is later looked up by
            // that id.
            if (string.IsNullOrEmpty(processId))
            {
                return;
            }

            if (navGroups.TryGetValue(navGroupId, out INavigationGroupManager manager))
            {
                manager.SetPoints(systemId, points, processId);
            }
        }

        public IEnumerable<PRPointDataContract> SetPointsStatus(int systemId, int navGroupId, string processId)
        {
            if (string.IsNullOrEmpty(processId))
            {
                // A missing process id gives null, while an unknown group gives an empty list.
                return null;
            }

            IEnumerable<PRPointDataContract> existingPendingPoints = new List<PRPointDataContract>();
            if (navGroups.TryGetValue(navGroupId, out INavigationGroupManager manager))
            {
                existingPendingPoints = manager.SetPointsStatus(systemId, processId);
            }

            return existingPendingPoints;
        }

        IDictionary<int, IList<PRPointDataContract>> INavigationGroupsLiveData.GetPointsForRendererByRange(int groupId,
            RendererType rendererIdentity, System.DateTime rangeStart)
        {
            // GetAwaiter().GetResult() blocks the calling thread until the task ends and rethrows
            // the original exception instead of wrapping it in an AggregateException.
            return GetPointsForRendererByRange(groupId, rendererIdentity, rangeStart).GetAwaiter().GetResult();
        }

        void INavigationGroupsLiveData.RebuildLiveDataRegistration(int groupId)
        {
            RebuildLiveDataRegistration(groupId).GetAwaiter().GetResult();
        }

        void INavigationGroupsLiveData.Refresh(int navGroupId)
        {
            Refresh(navGroupId).GetAwaiter().GetResult();
        }

        void INavigationGroupsLiveData.RefreshSystem(int systemId)
        {
            RefreshSystem(systemId).GetAwaiter().GetResult();
        }
    }
}
