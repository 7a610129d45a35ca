/*
 * Builds the live-data service once for the test class, wiring it the same way as the host
 * program, and opens it in-process before any test runs. Dispose closes it after the last test.
 * Test parallelization is disabled for the whole assembly, so no two tests use the one host or the
 * Webview stub's static state at the same time.
 */
using System;
using System.IO;
using System.ServiceModel;
using Reliable.BusinessDomains.NavigationGroupLiveData.DataCollection;
using Reliable.BusinessDomains.SystemObjectProperties.ValueReading;
using Reliable.Communications.WCF.NavigationGroups.RenderingService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Reliable.BusinessDomains.NavigationGroupLiveData.Tests
{
	/// <summary>
	/// Opens the live-data service as host/ does, over the tests' registrations and at the endpoint
	/// of the tests' config.
	/// </summary>
	public class LiveDataServiceFixture : IDisposable
	{
		private readonly ServiceHost host;

		public NavigationGroupLiveDataServiceManager ServiceManager { get; }

		public LiveDataServiceFixture()
		{
			// registrations.txt is read from the test output folder on every registration call,
			// and only these object types count as having values.
			var managerFactory = new NavigationGroupLiveDataManagerFactory(
				new SystemObjectRegistrar(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registrations.txt")),
				new ObjectSupportsValuesProvider("AI,AO,AV,BI,BO,BV,MI,MO,MV"));
			this.ServiceManager = new NavigationGroupLiveDataServiceManager(managerFactory);
			this.host = new ServiceHost(ServiceManager);
			this.host.Open();
		}

		public void Dispose()
		{
			// The manager is closed before the host, in the same order as the host program.
			ServiceManager.Close();
			host.Close();
		}
	}
}
