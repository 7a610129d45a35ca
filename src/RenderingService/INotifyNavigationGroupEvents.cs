using System.Collections.Generic;
using Reliable.Communications.WCF.Contracts;

namespace Reliable.BusinessDomains.NavigationGroups.RenderingService
{
	/// <summary>
	/// Tells the rendering service that cached points changed, keyed by system id.
	/// </summary>
	public interface INotifyNavigationGroupEvents
	{
		void CachedSystemDataRefreshed(IDictionary<int, IList<PRPointDataContract>> refreshedPoints);
	}
}
