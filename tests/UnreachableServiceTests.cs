/*
 * Checks that read, write and renderer live-data calls made through one client factory raise
 * ServiceAccessException, while deleting a navigation group does not throw.
 */
using System;
using System.Threading.Tasks;
using Reliable.BusinessDomains.NavigationGroupLiveData.DataConsumption;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.Communications.WCF.Contracts;
using Xunit;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.Tests
{
	public class UnreachableServiceTests
	{
		/// <summary>
		/// Shared by every provider and client below.
		/// </summary>
		private readonly NavigationGroupsLiveDataClientFactory clientFactory = new NavigationGroupsLiveDataClientFactory();

		[Fact]
		public async Task CallsToAStoppedServiceThrowServiceAccessExceptionButDeleteSwallowsIt()
		{
			var rendererLiveData = new RendererLiveDataProvider(clientFactory);
			var writeLiveData = new WriteNavigationGroupLiveData(clientFactory);

			// The reader is built inside the lambda, so a failure in its constructor also
			// satisfies the assertion.
			Assert.Throws<ServiceAccessException>(() => new ReadNavigationGroupLiveData(clientFactory).GetSinglePointFromNavGroup(1, 1, "AI1"));
			Assert.Throws<ServiceAccessException>(() => writeLiveData.SetPoints(1, 1, new[] { new PRPointDataContract { Mne = "AI1" } }, "write"));
			Assert.Throws<ServiceAccessException>(() => writeLiveData.SetPointsStatus(1, 1, "write"));
			// ThrowsAsync awaits the task and checks the fault it carries.
			await Assert.ThrowsAsync<ServiceAccessException>(() => rendererLiveData.GetPointsForRendererByRange(1, RendererType.Graphic, DateTime.MinValue));
			// No assertion wraps this call, so the test fails if it throws.
			rendererLiveData.DeleteNavGroup(1);
		}
	}
}
