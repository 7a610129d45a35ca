/*
 * Converts one point read from the webview service into the WCF data contract. Scalar fields are
 * copied one to one, and the priority array and value-name list are rebuilt as plain lists.
 */
using RCWebviewServiceLib;
using Reliable.Communications.WCF.Contracts;
using System.Collections.Generic;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataCollection
{
    public class LivePointDataBuilder
    {
        public PRPointDataContract GetLivePointData(PRPoint liveData)
        {
            var pointData = new PRPointDataContract
            {
                Mne = liveData.Mne,
                Manual = liveData.Manual,
                TimedOverride = liveData.TimedOverride,
                Value = liveData.Value,
                Unit = liveData.Unit,
                Priority = liveData.Priority,
                State = liveData.State,
                Error = liveData.Error,
                SupportsTimedOverride = liveData.SupportsTimedOverride,
                ObjectType = liveData.ObjectType,
                ChangeBits = liveData.ChangeBits,
                Description = liveData.Description,
                BACnet = liveData.BACnet,
                LastUpdated = liveData.LastUpdated,
                StatusBits = liveData.StatusBits,
                HasPriorityArray = liveData.HasPriorityArray,
                Security = liveData.Security,
                HasSecurity = liveData.HasSecurity,
            };

            var priorityArray = liveData.PriorityArray;
            // The priority array is copied element by element from index 0 up to Count - 1 into a
            // list presized to the same length.
            pointData.PriorityArray = new List<object>(priorityArray.Count);
            for (int j = 0; j < priorityArray.Count; j++)
            {
                pointData.PriorityArray.Add(priorityArray[j]);
            }

            // Values is never null: a null service collection gives an empty list.
            pointData.Values = new List<string>();

            var valuesCollection = liveData.Values;
            var valuesCount = valuesCollection?.Count ?? 0;
            // Values is read from index 1 through Count, so a collection of three entries yields
            // the names at 1, 2 and 3, and a count of 0 leaves the list empty.
            for (int c = 1; c <= valuesCount; c++)
            {
                // Only the Name of each entry is kept.
                pointData.Values.Add(valuesCollection[c].Name);
            }

            return pointData;
        }
    }
}
