using System;

namespace Reliable.BusinessDomains.NavigationGroups.RenderingService
{
	/// <summary>
	/// Thrown when the live-data service cannot be reached or a call to it fails.
	/// </summary>
	public class ServiceAccessException : Exception
	{
		public ServiceAccessException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
