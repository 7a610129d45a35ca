using System;
using System.Configuration;
using System.ServiceModel;
using Reliable.BusinessDomains.NavigationGroupLiveData.DataCollection;
using Reliable.BusinessDomains.SystemObjectProperties.ValueReading;
using Reliable.Communications.WCF.NavigationGroups.RenderingService;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.Host
{
	/// <summary>
	/// Hosts the live-data service at the endpoint in App.config until a line is entered or the
	/// input ends. The argument is the registrations file.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			var managerFactory = new NavigationGroupLiveDataManagerFactory(new SystemObjectRegistrar(args[0]),
				new ObjectSupportsValuesProvider(ConfigurationManager.AppSettings["ObjectTypesWithValues"]));
			var serviceManager = new NavigationGroupLiveDataServiceManager(managerFactory);
			var host = new ServiceHost(serviceManager);
			host.Open();
			foreach (var endpoint in host.Description.Endpoints)
			{
				Console.WriteLine($"Listening at {endpoint.Address}");
			}

			Console.ReadLine();
			serviceManager.Close();
			host.Close();
		}
	}
}
