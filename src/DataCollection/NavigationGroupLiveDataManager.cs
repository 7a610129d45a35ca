/*
 * Manages live point data for one navigation group. It registers the group's objects with the
 * point map, creates a point report for each system in the webview service under one shared name,
 * and fills the map from those reports. A full load replaces each system's data, while later
 * refreshes fetch only points changed since the map's last update time. The pointReportsBuilt flag
 * gates both loads and is cleared, together with the map, on any load failure, so the next Refresh
 * rebuilds the reports. Point writes are sent under a process id and confirmed by polling
 * SetPointsStatus.
 */
using RCWebviewServiceLib;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.Communications.WCF.Contracts;
using Reliable.Communications.WCF.NavigationGroups.RenderingService;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataCollection
{
    public class NavigationGroupLiveDataManager : INavigationGroupManager
    {
        /// <summary>
        /// State value that SetPointsStatus treats as still saving; any other state counts as
        /// finished.
        /// </summary>
        private const int StateSaving = 2;
        /// <summary>
        /// Cancelled only by Close; the registration call and the rebuild and load loops check it
        /// and stop early.
        /// </summary>
        private readonly CancellationTokenSource abort;
        private readonly int groupId;
        private readonly LivePointDataBuilder livePointDataBuilder;
        private readonly INotifyNavigationGroupEvents notifyNavGroupEvents;
        private readonly PointMap pointMap;

        /// <summary>
        /// Becomes true only when a rebuild loop finishes without error; an exception in the
        /// rebuild or in either load resets it to false.
        /// </summary>
        private bool pointReportsBuilt;

        public NavigationGroupLiveDataManager(int id, PointMap pointMap)
        {
            groupId = id;
            abort = new CancellationTokenSource();
            livePointDataBuilder = new LivePointDataBuilder();
            this.pointMap = pointMap;
            notifyNavGroupEvents = new NotifyNavigationGroupEvents(new RenderingServiceClientFactory());
        }


        /// <summary>
        /// Report name shared by all systems of this group; for example, group 7 gives
        /// "NavigationGroup7". Every service call for the group uses it together with a system id.
        /// </summary>
        private string PointReportId => $"NavigationGroup{groupId}";

        public void Close()
        {
            // Cancelling first makes any running load or rebuild stop at its next check before the
            // reports are deleted.
            abort.Cancel();
            DeletePointsReports();
        }

        public Task<IDictionary<int, IList<PRPointDataContract>>> GetPointsForRendererByRange(RendererType rendererIdentity, DateTime rangeStart)
        {
            // The map query runs on the thread pool so the caller gets a task.
            return Task.Run(() =>
            {
                return pointMap.GetPointDataForRendererByRange(rendererIdentity, rangeStart);
            });
        }

        public PRPointDataContract GetSinglePointFromNavGroup(int systemId, string mnemonic)
        {
            var point = pointMap.LookupValueForMnemonic(systemId, mnemonic);
            // An unknown mnemonic gives a new contract with only Mne set, so this method does not
            // return null.
            if (point is null)
            {
                point = new PRPointDataContract();
                point.Mne = mnemonic;
            }

            return point;
        }

        public async Task RebuildLiveDataRegistration()
        {
            // Objects are registered first because the reports are built from the map's registered
            // mnemonics for each system.
            await pointMap.RegisterLiveDataObjects(groupId, abort.Token);

            RebuildPointReportsInService();

            // The load is started but not awaited, so the returned task completes before data is
            // loaded; a failure inside the load only resets the flag and the map.
            _ = LoadLiveDataFromPointReports();
        }

        public async Task Refresh()
        {
            // Before the first successful rebuild, or after a failure, the reports are rebuilt and
            // fully loaded; otherwise only changes since the last update are fetched.
            if (!pointReportsBuilt)
            {
                RebuildPointReportsInService();
                await LoadLiveDataFromPointReports();
            }
            else
            {
                await LoadLastUpdatedFromPointReports();
            }
        }

        public async Task RefreshSystem(int systemId)
        {
            // Does nothing unless this group holds objects from the system and the reports exist.
            if (pointMap.HasObjectsFromSystem(systemId) && pointReportsBuilt)
            {
                await LoadLiveDataFromPointReports(); //refreshes all data
            }
        }

        public void SetPoints(int systemId, IEnumerable<PRPointDataContract> points, string processId)
        {
            var setPoints = new PRPointCollection();
            foreach (var point in points)
            {
                // Points whose mnemonic is not in this group's map are skipped and never sent.
                var destinationPoint = pointMap.LookupValueForMnemonic(systemId, point.Mne);
                if (destinationPoint is not null)
                {
                    // The outgoing point carries the mnemonic and change bits, and each copied
                    // value is also written into the contract returned by the map lookup.
                    var prcPoint = new PRPoint();
                    prcPoint.Mne = point.Mne;
                    prcPoint.ChangeBits = point.ChangeBits;

                    prcPoint.Value = point.Value;
                    destinationPoint.Value = point.Value;
                    prcPoint.Manual = point.Manual;
                    destinationPoint.Manual = point.Manual;

                    // ChangeBits selects optional fields: bit value 1 sends the timed override and
                    // 16 sends the priority array. For example, 17 sends both, while 0 sends only
                    // the value and manual state.
                    if ((point.ChangeBits & 1) != 0)
                    {
                        prcPoint.TimedOverride = point.TimedOverride;
                        destinationPoint.TimedOverride = point.TimedOverride;
                    }

                    if ((point.ChangeBits & 16) != 0)
                    {
                        // The service point takes a PriorityArray, so the values are copied into
                        // one; the looked-up contract gets its own list copy.
                        PriorityArray priorityArray = new PriorityArray();
                        var pointPriorityArray = point.PriorityArray;
                        foreach (var val in pointPriorityArray)
                        {
                            priorityArray.Add(val);
                        }
                        prcPoint.PriorityArray = priorityArray;
                        destinationPoint.PriorityArray = new List<object>(pointPriorityArray);
                    }
                    setPoints.Add(prcPoint);

                }
            }
            // No service call is made when no point matched.
            if (setPoints.Count > 0)
            {
                GetRCWebviewServiceInstance().SetPoints(systemId, PointReportId, setPoints, processId);
            }
        }

        public IEnumerable<PRPointDataContract> SetPointsStatus(int systemId, string processId)
        {
            var points = new List<PRPointDataContract>();
            // Asks the service for the points pending under this process id for the system.
            var pendingSetPoints = GetRCWebviewServiceInstance().SetPointsStatus(systemId, PointReportId, processId);

            var pointsCount = pendingSetPoints.Count;
            int finishedPointsCount = 0;
            // The pending collection is read from index 1 through Count.
            for (int i = 1; i <= pointsCount; i++)
            {
                var pendingSetPoint = pendingSetPoints[i];

                // Points that are not in the saving state are finished.
                if (pendingSetPoint.State != StateSaving)
                {
                    finishedPointsCount++;
                }

                var pendingPoint = LivePointToServiceDataContract(pendingSetPoint);
                points.Add(pendingPoint);
            }

            // Listeners are notified, the map updated and the status deleted only when no point is
            // still saving. For states 2, 0, 0 only two of three are finished, so the points are
            // just returned. With no pending points both counts are 0, so this branch runs with an
            // empty list.
            if (pointsCount == finishedPointsCount)
            {
                notifyNavGroupEvents.CachedSystemDataRefreshed(
                                                new Dictionary<int, IList<PRPointDataContract>>
                                                {
                                                    {
                                                        systemId,
                                                        points
                                                    }
                                                });
                foreach (var item in points)
                {
                    pointMap.UpdateValueForMnemonic(systemId, item);
                }

                GetRCWebviewServiceInstance().DeleteSetPointStatus(systemId, PointReportId, processId);
            }

            return points;
        }

        private void DeletePointsReports()
        {
            // Each registered system has one report, so one delete call is made for each system
            // key.
            var registered = pointMap.AllRegisteredObjects;
            foreach (KeyValuePair<int, ISet<string>> objects in registered)
            {
                GetRCWebviewServiceInstance().DeletePointsReport(objects.Key, PointReportId);
            }
        }

        private PRPointCollection GetPrPointCollectionByMnemonics(IEnumerable<string> mnemonics)
        {
            // Request points carry only their mnemonic; they name the points for AddPointsReport
            // and GetPointsReport.
            var pointCollection = new PRPointCollection();
            foreach (var mne in mnemonics)
            {
                var prPoint = new PRPoint { Mne = mne };
                pointCollection.Add(prPoint);
            }

            return pointCollection;
        }

        private Webview GetRCWebviewServiceInstance()
        {
            // A new Webview object is created for each call; the manager keeps none.
            return new Webview();
        }

        private PRPointDataContract LivePointToServiceDataContract(PRPoint livePoint)
        {
            return livePointDataBuilder.GetLivePointData(livePoint);
        }

        private async Task LoadLiveDataFromPointReports()
        {
            if (!pointReportsBuilt)
            {
                return;
            }

            try
            {
                // Every registered system gets a fresh dictionary, and UpdateDataForSystem is
                // called even when the system has no mnemonics, passing an empty dictionary.
                foreach (KeyValuePair<int, ISet<string>> obj in pointMap.AllRegisteredObjects)
                {
                    ConcurrentDictionary<string, PRPointDataContract> dataCollection = new ConcurrentDictionary<string, PRPointDataContract>();
                    if (obj.Value.Any())
                    {
                        PRPointCollection prPointCollection = GetPrPointCollectionByMnemonics(obj.Value);
                        // The collection is passed by reference, so after the call
                        // prPointCollection holds what the service returned.
                        GetRCWebviewServiceInstance().GetPointsReport(obj.Key, PointReportId, ref prPointCollection);
                        for (int i = 1; i <= prPointCollection.Count; i++)
                        {
                            var prPoint = prPointCollection[i];
                            // Cancellation returns at once, leaving systems already processed
                            // updated and the current one unchanged.
                            if (abort.IsCancellationRequested)
                            {
                                return;
                            }

                            // Keyed by mnemonic, so a repeated mnemonic keeps the last point read.
                            dataCollection[prPoint.Mne] = LivePointToServiceDataContract(prPoint);
                        }
                    }
                    await pointMap.UpdateDataForSystem(obj.Key, dataCollection);
                }
            }
            catch (Exception)
            {
                // Any failure discards the map's data and clears the flag, so the next Refresh
                // takes the rebuild path.
                pointReportsBuilt = false;
                pointMap.Clear();
            }
        }

        private async Task LoadLastUpdatedFromPointReports()
        {
            if (!pointReportsBuilt)
            {
                return;
            }

            try
            {
                foreach (KeyValuePair<int, ISet<string>> obj in pointMap.AllRegisteredObjects)
                {
                    ConcurrentDictionary<string, PRPointDataContract> dataCollection = new ConcurrentDictionary<string, PRPointDataContract>();
                    // Systems without mnemonics are skipped entirely here, unlike in the full
                    // load.
                    if (obj.Value.Any())
                    {
                        var lastUpdated = pointMap.GetLastUpdated(obj.Key);
                        // The range starts one tick after the map's last update, so points stamped
                        // exactly at that time are not fetched again; DateTime.MinValue is passed
                        // unchanged.
                        PRPointCollection prPointCollection = GetRCWebviewServiceInstance().GetPointsReportByRange(obj.Key, PointReportId, lastUpdated == DateTime.MinValue ? DateTime.MinValue : lastUpdated.AddTicks(1));
                        for (int i = 1; i <= prPointCollection.Count; i++)
                        {
                            var prPoint = prPointCollection[i];
                            if (abort.IsCancellationRequested)
                            {
                                return;
                            }

                            dataCollection[prPoint.Mne] = LivePointToServiceDataContract(prPoint);
                        }
                        // Only systems with changed points are passed to the map.
                        if (dataCollection.Count > 0)
                        {
                            await pointMap.UpdateDataForSystemLastUpdated(obj.Key, dataCollection);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Same reset as in the full load: the next Refresh rebuilds the reports.
                pointReportsBuilt = false;
                pointMap.Clear();
            }
        }

        private void RebuildPointReportsInService()
        {
            try
            {
                var registered = pointMap.AllRegisteredObjects;

                foreach (var systemId in registered.Keys)
                {
                    // Returning on cancellation skips setting the flag, so it keeps its previous
                    // value.
                    if (abort.IsCancellationRequested)
                    {
                        return;
                    }

                    // Systems with no mnemonics get no report.
                    if (registered.TryGetValue(systemId, out ISet<string> mnemonics) && mnemonics.Any())
                    {
                        PRPointCollection pointCollection = GetPrPointCollectionByMnemonics(mnemonics);
                        GetRCWebviewServiceInstance().AddPointsReport(systemId, PointReportId, pointCollection);
                    }
                }

                // Set only after every system was handled without error.
                pointReportsBuilt = true;
            }
            catch (Exception)
            {
                // A failure here leaves the map intact and only clears the flag, so loads are
                // skipped until a later Refresh rebuilds.
                pointReportsBuilt = false;
            }
        }
    }
}
