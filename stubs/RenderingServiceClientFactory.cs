// Stand-in for the client factory of the rendering service, the outside program that redraws the
// renderers. Its client is the console.
using System;
using System.IO;

namespace Reliable.Communications.WCF.NavigationGroups.RenderingService
{
	/// <summary>
	/// Gives the writer that the rendering service is told through.
	/// </summary>
	public class RenderingServiceClientFactory
	{
		public TextWriter Get()
		{
			return Console.Out;
		}
	}
}
