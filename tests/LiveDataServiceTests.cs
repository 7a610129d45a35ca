/*
 * Runs end-to-end tests through the consumer classes against the fixture's host, seeding and
 * checking point values directly in the Webview stub. Each test uses its own group id (101 to 109)
 * and system id (1001 to 1009), because the Webview state and the service's cache last across
 * tests. Registration loads points in the background, so RebuildAndLoad polls until the system's
 * points show up before any assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RCWebviewServiceLib;
using Reliable.BusinessDomains.NavigationGroupLiveData.DataCollection;
using Reliable.BusinessDomains.NavigationGroupLiveData.DataConsumption;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.Communications.WCF.Contracts;
using Xunit;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.Tests
{
	public class LiveDataServiceTests : IClassFixture<LiveDataServiceFixture>
	{
		private readonly RendererLiveDataProvider rendererLiveData;
		private readonly ReadNavigationGroupLiveData readLiveData;
		private readonly WriteNavigationGroupLiveData writeLiveData;
		private readonly NavigationGroupLiveDataServiceManager serviceManager;

		public LiveDataServiceTests(LiveDataServiceFixture fixture)
		{
			var clientFactory = new NavigationGroupsLiveDataClientFactory();
			this.rendererLiveData = new RendererLiveDataProvider(clientFactory);
			this.readLiveData = new ReadNavigationGroupLiveData(clientFactory);
			this.writeLiveData = new WriteNavigationGroupLiveData(clientFactory);
			this.serviceManager = fixture.ServiceManager;
		}

		[Fact]
		public async Task RebuildRegistersTheRendererPointsThatHaveValuesSortedByLastUpdated()
		{
			// The 5 ms sleep makes AV2 older than AI1, so the expected order AV2 then AI1 shows
			// sorting by LastUpdated rather than by mnemonic.
			WriteInWebview(1001, "AV2", "2");
			Thread.Sleep(5);
			WriteInWebview(1001, "AI1", "1");

			var points = await RebuildAndLoad(101, 1001);

			Assert.Equal(new[] { "AV2 2", "AI1 1" }, points.Select(point => $"{point.Mne} {point.Value}"));
			var tablePoints = await rendererLiveData.GetPointsForRendererByRange(101, RendererType.Table, DateTime.MinValue);
			// Group 101's Table renderer for system 1001 holds only BO1, as registrations.txt
			// gives it.
			Assert.Equal("BO1", Assert.Single(tablePoints[1001]).Mne);
		}

		[Fact]
		public async Task ReadGivesOnePointOfTheGroup()
		{
			WriteInWebview(1002, "AI1", "7.5");
			await RebuildAndLoad(102, 1002);

			// Here the system id comes first and the group id second, the reverse of the renderer
			// calls.
			var point = readLiveData.GetSinglePointFromNavGroup(1002, 102, "AI1");

			Assert.Equal("AI1 7.5", $"{point.Mne} {point.Value}");
		}

		[Fact]
		public async Task WrittenPointsReachTheServiceAndTheCacheAndTheirStatusTellsTheRenderingService()
		{
			await RebuildAndLoad(103, 1003);

			writeLiveData.SetPoints(1003, 103, new[] { new PRPointDataContract { Mne = "AO1", Value = "50" } }, "write103");
			Assert.Equal("50", ReadInWebview(1003, 103, "AO1").Value);
			Assert.Equal("50", readLiveData.GetSinglePointFromNavGroup(1003, 103, "AO1").Value);
			await rendererLiveData.Refresh(103);
			// This is called on the in-process manager, so shownPoints may be the list the service
			// itself holds. The ToList snapshot lets the later equality check show that reading
			// the status leaves that list unchanged.
			var shownPoints = (await serviceManager.GetPointsForRendererByRange(103, RendererType.Graphic, DateTime.MinValue))[1003];
			var shownPointsBeforeStatus = shownPoints.ToList();

			var renderingService = new StringWriter();
			var console = Console.Out;
			// The stub rendering-service client writes to Console.Out, so output is captured here.
			// The finally block restores it so a failed assertion does not redirect later tests.
			Console.SetOut(renderingService);
			try
			{
				var status = writeLiveData.SetPointsStatus(1003, 103, "write103");
				Assert.Equal("AO1 50", status.Select(point => $"{point.Mne} {point.Value}").Single());
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Contains("1003 AO1 50", renderingService.ToString());
			Assert.Equal(shownPointsBeforeStatus, shownPoints);
			// The status was consumed by the first read, so asking again under the same process id
			// gives nothing.
			Assert.Empty(writeLiveData.SetPointsStatus(1003, 103, "write103"));
		}

		[Fact]
		public async Task RefreshShowsValuesChangedInTheServiceForTheGroupAndForTheSystem()
		{
			await RebuildAndLoad(104, 1004);
			await RebuildAndLoad(105, 1005);
			// The values change in Webview only after loading, so each shown value can come only
			// from a refresh: by group for 104, by system for 1005.
			WriteInWebview(1004, "AI1", "4");
			WriteInWebview(1005, "AI1", "5");

			await rendererLiveData.Refresh(104);
			await rendererLiveData.RefreshSystem(1005);

			Assert.Equal("4", (await GetPoints(104))[1004].Single().Value);
			Assert.Equal("5", (await GetPoints(105))[1005].Single().Value);
		}

		[Fact]
		public async Task DeleteRemovesTheGroupReportsAndPoints()
		{
			await RebuildAndLoad(106, 1006);

			rendererLiveData.DeleteNavGroup(106);

			Assert.Empty(await GetPoints(106));
			// The service's Webview report for a group is named "NavigationGroup" plus the group
			// id, and it holds no points once the group is deleted.
			Assert.Equal(0, new Webview().GetPointsReportByRange(1006, "NavigationGroup106", DateTime.MinValue).Count);
		}

		[Fact]
		public async Task PointsByRangeLeaveOutPointsUpdatedAtRangeStart()
		{
			// Points come back in ascending LastUpdated order, so the last one is the newest.
			var newest = (await RebuildAndLoad(107, 1007)).Last();

			var atStart = await GetPoints(107, newest.LastUpdated);
			var beforeStart = await GetPoints(107, newest.LastUpdated.AddTicks(-1));

			Assert.Empty(atStart[1007]);
			Assert.Contains(newest.Mne, beforeStart[1007].Select(point => point.Mne));
		}

		[Fact]
		public async Task TimedOverrideAndPriorityArrayAreWrittenOnlyWithTheirChangeBits()
		{
			await RebuildAndLoad(108, 1008);
			var priorityArray = new List<object> { 8, "auto" };

			// AO1 has no change bits, so its TimedOverride and PriorityArray are not written.
			// AO2's 17 is bit 1 plus bit 16, so both are written.
			writeLiveData.SetPoints(1008, 108, new[]
			{
				new PRPointDataContract { Mne = "AO1", Value = "1", TimedOverride = 30, PriorityArray = priorityArray },
				new PRPointDataContract { Mne = "AO2", Value = "2", TimedOverride = 30, PriorityArray = priorityArray, ChangeBits = 17 },
			}, "write108");

			Assert.Equal(30, ReadInWebview(1008, 108, "AO2").TimedOverride);
			Assert.Equal(priorityArray, ReadInWebview(1008, 108, "AO2").PriorityArray);
			var cachedPoint = (PRPointDataContract)readLiveData.GetSinglePointFromNavGroup(1008, 108, "AO1");
			Assert.Equal(0, cachedPoint.TimedOverride);
			// The unwritten array reaches the caller as an empty list, not null.
			Assert.Empty(cachedPoint.PriorityArray);
			cachedPoint = (PRPointDataContract)readLiveData.GetSinglePointFromNavGroup(1008, 108, "AO2");
			Assert.Equal(30, cachedPoint.TimedOverride);
			Assert.Equal(priorityArray, cachedPoint.PriorityArray);
		}

		[Fact]
		public async Task WritesSkipUnregisteredPointsAndStatusNeedsAProcessId()
		{
			await RebuildAndLoad(109, 1009);

			writeLiveData.SetPoints(1009, 109, new[]
			{
				new PRPointDataContract { Mne = "AI1", Value = "1" },
				new PRPointDataContract { Mne = "AI9", Value = "9" },
			}, "write109");

			// AI9 is not registered for group 109, so the write skips it and the status lists AI1
			// alone.
			Assert.Equal("AI1", writeLiveData.SetPointsStatus(1009, 109, "write109").Single().Mne);
			Assert.Null(writeLiveData.SetPointsStatus(1009, 109, ""));
		}

		/// <summary>
		/// A default rangeStart is DateTime.MinValue, so the call asks for all of the group's
		/// Graphic points.
		/// </summary>
		private async Task<IDictionary<int, IList<PRPointDataContract>>> GetPoints(int groupId, DateTime rangeStart = default)
		{
			return await rendererLiveData.GetPointsForRendererByRange(groupId, RendererType.Graphic, rangeStart);
		}

		/// <summary>
		/// The registration loads the points after it returns, so this waits for them.
		/// </summary>
		private async Task<IList<PRPointDataContract>> RebuildAndLoad(int groupId, int systemId)
		{
			await rendererLiveData.RebuildLiveDataRegistration(groupId);
			// Polls up to 100 times at 50 ms, about 5 seconds. If the system never appears, the
			// indexer below throws KeyNotFoundException.
			for (int i = 0; i < 100 && !(await GetPoints(groupId)).ContainsKey(systemId); i++)
			{
				await Task.Delay(50);
			}
			return (await GetPoints(groupId))[systemId];
		}

		private static PRPoint ReadInWebview(int systemId, int groupId, string mnemonic)
		{
			var points = new PRPointCollection();
			points.Add(new PRPoint { Mne = mnemonic });
			// The mnemonic-only point just names what to read. GetPointsReport swaps in a new
			// collection of copies of the points currently stored for that system.
			new Webview().GetPointsReport(systemId, $"NavigationGroup{groupId}", ref points);
			// PRPointCollection is indexed from 1, so this is the only point.
			return points[1];
		}

		private static void WriteInWebview(int systemId, string mnemonic, string value)
		{
			var points = new PRPointCollection();
			points.Add(new PRPoint { Mne = mnemonic, Value = value });
			// This writes as a controller would, under report and process id "controller", so no
			// group's status is touched. The stub stamps LastUpdated with the current UTC time.
			new Webview().SetPoints(systemId, "controller", points, "controller");
		}
	}
}
