// Stand-in for the rendering service's notifications: it writes each refreshed point to the
// rendering service's client, one line per point.
using System.Collections.Generic;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.Communications.WCF.Contracts;

namespace Reliable.Communications.WCF.NavigationGroups.RenderingService
{
	/// <summary>
	/// Tells the rendering service of refreshed points: the system id, the mnemonic and the value.
	/// </summary>
	public class NotifyNavigationGroupEvents : INotifyNavigationGroupEvents
	{
		private readonly RenderingServiceClientFactory clientFactory;

		public NotifyNavigationGroupEvents(RenderingServiceClientFactory clientFactory)
		{
			this.clientFactory = clientFactory;
		}

		public void CachedSystemDataRefreshed(IDictionary<int, IList<PRPointDataContract>> refreshedPoints)
		{
			var client = clientFactory.Get();
			foreach (var system in refreshedPoints)
			{
				foreach (var point in system.Value)
				{
					client.WriteLine($"{system.Key} {point.Mne} {point.Value}");
				}
			}
		}
	}
}
