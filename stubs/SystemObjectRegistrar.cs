// Stand-in for the rendering service's registrations. It reads a file on each call, one line per
// renderer and system: <group id> <renderer type> <system id> <mnemonic> [<mnemonic> ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;

namespace Reliable.Communications.WCF.NavigationGroups.RenderingService
{
	/// <summary>
	/// Answers the objects of the asked group from the registrations file.
	/// </summary>
	public class SystemObjectRegistrar : ISystemObjectRegistrar
	{
		private readonly string registrationsPath;

		public SystemObjectRegistrar(string registrationsPath)
		{
			this.registrationsPath = registrationsPath;
		}

		public Task<IDictionary<RendererType, IReadOnlyDictionary<int, ISet<string>>>> GetSystemObjectsRegistrationMap(int groupId, CancellationToken token)
		{
			var renderers = new Dictionary<RendererType, Dictionary<int, ISet<string>>>();
			foreach (var line in File.ReadAllLines(registrationsPath))
			{
				var fields = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (fields.Length < 3 || int.Parse(fields[0]) != groupId)
				{
					continue;
				}

				var rendererType = (RendererType)Enum.Parse(typeof(RendererType), fields[1]);
				if (!renderers.TryGetValue(rendererType, out var systems))
				{
					systems = new Dictionary<int, ISet<string>>();
					renderers[rendererType] = systems;
				}

				var systemId = int.Parse(fields[2]);
				if (!systems.TryGetValue(systemId, out var mnemonics))
				{
					mnemonics = new HashSet<string>();
					systems[systemId] = mnemonics;
				}
				mnemonics.UnionWith(fields.Skip(3));
			}

			IDictionary<RendererType, IReadOnlyDictionary<int, ISet<string>>> map = renderers.ToDictionary(
				renderer => renderer.Key, renderer => (IReadOnlyDictionary<int, ISet<string>>)renderer.Value);
			return Task.FromResult(map);
		}
	}
}
