/*
 * Runs one command against the live-data service per run. The first argument picks the command,
 * and the arguments after it are read as ids, a renderer type, a range start or mne=value pairs.
 * Every command goes through clients from one shared factory, and the Task-returning calls are
 * blocked on with GetAwaiter().GetResult(). A ServiceAccessException prints its message and makes
 * the exit code 1. Any other run ends with 0, including a first argument that matches no case.
 */
using System;
using System.Globalization;
using System.Linq;
using Reliable.BusinessDomains.NavigationGroupLiveData.DataConsumption;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.Communications.WCF.Contracts;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.Example
{
	/// <summary>
	/// Calls the live-data service as its callers do, one command per run.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			var clientFactory = new NavigationGroupsLiveDataClientFactory();
			var rendererLiveData = new RendererLiveDataProvider(clientFactory);
			var writeLiveData = new WriteNavigationGroupLiveData(clientFactory);
			try
			{
				switch (args[0])
				{
					case "rebuild":
						rendererLiveData.RebuildLiveDataRegistration(int.Parse(args[1])).GetAwaiter().GetResult();
						break;
					case "refresh":
						rendererLiveData.Refresh(int.Parse(args[1])).GetAwaiter().GetResult();
						break;
					case "refresh-system":
						rendererLiveData.RefreshSystem(int.Parse(args[1])).GetAwaiter().GetResult();
						break;
					case "delete":
						rendererLiveData.DeleteNavGroup(int.Parse(args[1]));
						break;
					case "points":
						// The optional fourth argument is parsed in the invariant culture with
						// RoundtripKind, so an "o"-formatted value keeps its UTC or local kind.
						// Without it, the start is DateTime.MinValue, which the tests use to get
						// every point.
						var rangeStart = args.Length > 3 ? DateTime.Parse(args[3], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : DateTime.MinValue;
						// Enum.Parse is called without ignoreCase, so the renderer type must be
						// written exactly as "Graphic" or "Table".
						var systems = rendererLiveData.GetPointsForRendererByRange(int.Parse(args[1]),
							(RendererType)Enum.Parse(typeof(RendererType), args[2]), rangeStart).GetAwaiter().GetResult();
						foreach (var system in systems)
						{
							foreach (var point in system.Value)
							{
								// Each point prints as one line: system id, mnemonic, value, and
								// LastUpdated in round-trip "o" format.
								Console.WriteLine($"{system.Key} {point.Mne} {point.Value} {point.LastUpdated:o}");
							}
						}
						break;
					case "read":
						var livePoint = new ReadNavigationGroupLiveData(clientFactory).GetSinglePointFromNavGroup(int.Parse(args[1]), int.Parse(args[2]), args[3]);
						// When no point is returned, nothing is printed and the exit code stays 0.
						if (livePoint != null)
						{
							Console.WriteLine($"{livePoint.Mne} {livePoint.Value}");
						}
						break;
					case "set":
						// Each argument after the fourth is split at its first '=' only, so
						// "AO1=a=b" gives mnemonic AO1 and value "a=b". Select is lazy, so the
						// pairs are only parsed when SetPoints enumerates them.
						var setPoints = args.Skip(4).Select(arg => arg.Split(new[] { '=' }, 2))
							.Select(pair => new PRPointDataContract { Mne = pair[0], Value = pair[1] });
						// The argument order is system id, group id, then the process id that
						// "status" later needs to find the write.
						writeLiveData.SetPoints(int.Parse(args[1]), int.Parse(args[2]), setPoints, args[3]);
						break;
					case "status":
						foreach (var point in writeLiveData.SetPointsStatus(int.Parse(args[1]), int.Parse(args[2]), args[3]))
						{
							Console.WriteLine($"{point.Mne} {point.Value} {point.State}");
						}
						break;
				}
			}
			catch (ServiceAccessException e)
			{
				Console.WriteLine(e.Message);
				return 1;
			}

			return 0;
		}
	}
}
