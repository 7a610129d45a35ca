using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using Reliable.BusinessDomains.SystemObjectProperties.ValueReading;
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.Communications.WCF.Contracts;


namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataCollection
{
	/// <summary>
	/// Holds the latest point values per system and, for each renderer type, a copy of each
	/// system's points sorted ascending by LastUpdated, so the newest point is always last.
	/// </summary>
	public class PointMap
	{
		public ConcurrentDictionary<int, ISet<string>> AllRegisteredObjects { get; private set; } = new ConcurrentDictionary<int, ISet<string>>();
		private readonly IObjectSupportsValuesProvider objectSupportValuesProvider;
		private readonly ISystemObjectRegistrar systemObjectRegistrar;
		private readonly ConcurrentDictionary<int, ConcurrentDictionary<string, PRPointDataContract>> fullDisplayValueMap = new ConcurrentDictionary<int, ConcurrentDictionary<string, PRPointDataContract>>();
		private readonly ConcurrentDictionary<RendererType, ConcurrentDictionary<int, List<PRPointDataContract>>> sortedDisplayValues = new ConcurrentDictionary<RendererType, ConcurrentDictionary<int, List<PRPointDataContract>>>();
		private ConcurrentDictionary<RendererType, IReadOnlyDictionary<int, ISet<string>>> registrationMap = new ConcurrentDictionary<RendererType, IReadOnlyDictionary<int, ISet<string>>>();
		private readonly object registrationLock = new object();

		public PointMap(ISystemObjectRegistrar systemObjectRegistrar, IObjectSupportsValuesProvider objectSupportValuesProvider)
		{
			this.systemObjectRegistrar = systemObjectRegistrar;
			this.objectSupportValuesProvider = objectSupportValuesProvider;
		}

		public void Clear()
		{
			sortedDisplayValues.Clear();
		}

		/// <summary>
		/// Returns the newest LastUpdated across every renderer's list for the system, or
		/// DateTime.MinValue when no renderer holds points for it. It reads only the last element,
		/// which relies on each list being sorted ascending.
		/// </summary>
		public DateTime GetLastUpdated(int systemId)
		{
			var ret = DateTime.MinValue;
			foreach (var dv in sortedDisplayValues.Values)
			{
				if (dv.TryGetValue(systemId, out var oldValues))
				{
					var lastUpdatedValue = oldValues?.LastOrDefault()?.LastUpdated ?? DateTime.MinValue;
					if (lastUpdatedValue > ret)
					{
						ret = lastUpdatedValue;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Passing DateTime.MinValue returns every stored list whole; any other start returns only
		/// points updated strictly after it. Each list is a copy, taken under the stored list's lock.
		/// Systems with empty lists are left out of the result.
		/// </summary>
		public IDictionary<int, IList<PRPointDataContract>> GetPointDataForRendererByRange(RendererType rendererIdentity, DateTime rangeStart)
		{
			ConcurrentDictionary<int, IList<PRPointDataContract>> ret = new ConcurrentDictionary<int, IList<PRPointDataContract>>();
			if (sortedDisplayValues.TryGetValue(rendererIdentity, out var values))
			{
				foreach (var valueSet in values)
				{
					if (valueSet.Value?.Any() == true)
					{
						lock (valueSet.Value)
						{
							if (rangeStart != DateTime.MinValue)
							{
								ret[valueSet.Key] = valueSet.Value.GetRange(rangeStart);
							}
							else
							{
								ret[valueSet.Key] = valueSet.Value.ToList();
							}
						}
					}
				}
			}
			return ret;
		}

		public bool HasObjectsFromSystem(int systemId)
		{
			return AllRegisteredObjects.ContainsKey(systemId);
		}

		public PRPointDataContract LookupValueForMnemonic(int systemId, string mnemonic)
		{
			if (fullDisplayValueMap.TryGetValue(systemId, out var systemPoints) && 
				systemPoints.TryGetValue(mnemonic, out var value))
			{
				return value;
			}

			return null;
		}

		/// <summary>
		/// Rebuilds the registrations for a group. Per system it unions, across all renderers, the
		/// mnemonics whose objects support values, and then swaps AllRegisteredObjects in as a
		/// whole.
		/// </summary>
		public async Task RegisterLiveDataObjects(int groupId, CancellationToken token)
		{
			var newSystemRegistrations = await systemObjectRegistrar.GetSystemObjectsRegistrationMap(groupId, token);
			lock (registrationLock)
			{
				var registeredObjects = new ConcurrentDictionary<int, ISet<string>>();
				registrationMap = new ConcurrentDictionary<RendererType, IReadOnlyDictionary<int, ISet<string>>>(newSystemRegistrations);

				foreach (var rendererRegistration in registrationMap.Values)
				{
					if (rendererRegistration == null || !rendererRegistration.Any())
					{
						continue;
					}
					foreach (var systemRegistration in rendererRegistration)
					{
						token.ThrowIfCancellationRequested();

						if (systemRegistration.Value == null || !systemRegistration.Value.Any())
						{
							continue;
						}

						var mnemonicsForDisplay = systemRegistration.Value.Where(mnemonic => objectSupportValuesProvider.ObjectSupportsValues(mnemonic)).ToHashSet();
						if (registeredObjects.TryGetValue(systemRegistration.Key, out var systemMnemonics))
						{
							systemMnemonics.UnionWith(mnemonicsForDisplay);
							registeredObjects[systemRegistration.Key] = systemMnemonics;
						}
						else
						{
							registeredObjects[systemRegistration.Key] = mnemonicsForDisplay;
						}
					}
				}

				AllRegisteredObjects = registeredObjects;
			}
		}

		/// <summary>
		/// Replaces the system's full value map with updatedData, then rebuilds each renderer's
		/// sorted list from only the mnemonics registered for that renderer and system.
		/// </summary>
		public Task UpdateDataForSystem(int systemId, ConcurrentDictionary<string, PRPointDataContract> updatedData)
		{
			//Sorting the array on our end can be a bit intesive on the CPU sometimes, move it to a seperate thread to allow the data coming back from the request to be passed along in a timely manner
			return Task.Run(() =>
			{
				fullDisplayValueMap.AddOrUpdate(systemId, updatedData, (key, oldValue) => { return updatedData; });
				foreach (var rendererId in registrationMap.Keys)
				{
					if (registrationMap.TryGetValue(rendererId, out var systemList))
					{
						if (systemList.TryGetValue(systemId, out var mnemonics))
						{
							var sortedValues = updatedData.Values.Where(pointData => mnemonics.Contains(pointData.Mne)).ToList();	
							sortedValues.SortByLastUpdated();

							var newRendererDictionnary = new ConcurrentDictionary<int, List<PRPointDataContract>>();
							newRendererDictionnary.TryAdd(systemId, sortedValues);

							sortedDisplayValues.AddOrUpdate(rendererId, newRendererDictionnary, (key, oldValue) =>
							{
								// The new list replaces the old one rather than being merged into
								// it, so points missing from updatedData drop out of this
								// renderer's view.
								oldValue.AddOrUpdate(systemId, sortedValues, (key2, oldValue2) => { return sortedValues; });
								return oldValue;
							});
						}
					}
				}
			});
		}

		/// <summary>
		/// Works like UpdateDataForSystem, but first carries over points already shown for the
		/// renderer that updatedData lacks. Because updatedData is also stored as the full map,
		/// those carried-over points end up there too.
		/// </summary>
		public Task UpdateDataForSystemLastUpdated(int systemId, ConcurrentDictionary<string, PRPointDataContract> updatedData)
		{
			//Sorting the array on our end can be a bit intesive on the CPU sometimes, move it to a seperate thread to allow the data coming back from the request to be passed along in a timely manner
			return Task.Run(() =>
			{
				fullDisplayValueMap.AddOrUpdate(systemId, updatedData, (key, oldValue) => { return updatedData; });
				foreach (var rendererId in registrationMap.Keys)
				{
					if (registrationMap.TryGetValue(rendererId, out var systemList))
					{
						if (systemList.TryGetValue(systemId, out var mnemonics))
						{
							//hack to get the renderers to show up, this will get time of render, and since re-render takes place when new data comes available, this will show a blank screen until a point comes in
							//we cannot wait for all the points to resolve and be in the set as 10% might just no resolve and this would give us a stall if enough data cannot be obtained
							if (sortedDisplayValues.TryGetValue(rendererId, out var rendererSortedValueList))
							{
								if (rendererSortedValueList.TryGetValue(systemId, out var sortedListOfPoints))
								{
									lock (sortedListOfPoints)
									{
										foreach (var point in sortedListOfPoints)
										{
											if (!updatedData.ContainsKey(point.Mne))
												updatedData[point.Mne] = point;
										}
									}
								}
							}

							var sortedValues = updatedData.Values.Where(pointData => mnemonics.Contains(pointData.Mne)).ToList();	
							sortedValues.SortByLastUpdated();

							var newRendererDictionnary = new ConcurrentDictionary<int, List<PRPointDataContract>>();
							newRendererDictionnary.TryAdd(systemId, sortedValues);

							sortedDisplayValues.AddOrUpdate(rendererId, newRendererDictionnary, (key, oldValue) =>
							{
								oldValue.AddOrUpdate(systemId, sortedValues, (key2, oldValue2) => { return sortedValues; });
								return oldValue;
							});
						}
					}
				}
			});
		}

		/// <summary>
		/// Patches one point in place: it goes into the full map only if the system already has
		/// one, and into each renderer list where a point with the same mnemonic sits at or after
		/// the new LastUpdated.
		/// </summary>
		public void UpdateValueForMnemonic(int systemId, PRPointDataContract updatedValues)
		{
			if (fullDisplayValueMap.TryGetValue(systemId, out var systemPoints))
			{
				systemPoints.AddOrUpdate(updatedValues.Mne, updatedValues, (key, oldValue) => { return updatedValues; });
			}

			foreach (var rendererDictionnary in sortedDisplayValues.Values)
			{
				if (rendererDictionnary.TryGetValue(systemId, out var systemValuesList))
				{
					lock (systemValuesList)
					{
						systemValuesList.UpdatePoint(updatedValues);
					}
				}
			}
		}
	}
}
