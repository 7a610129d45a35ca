using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Reliable.BusinessDomains.NavigationGroups.RenderingService
{
	/// <summary>
	/// Gives the objects a navigation group shows: per renderer type, the mnemonics of each system id.
	/// </summary>
	public interface ISystemObjectRegistrar
	{
		Task<IDictionary<RendererType, IReadOnlyDictionary<int, ISet<string>>>> GetSystemObjectsRegistrationMap(int groupId, CancellationToken token);
	}
}
