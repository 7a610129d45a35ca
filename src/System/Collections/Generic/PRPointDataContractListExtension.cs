using System;
using System.Collections.Generic;
using System.Linq;
using Reliable.Communications.WCF.Contracts;

namespace System.Collections.Generic
{
	/// <summary>
	/// Helpers for point lists kept sorted ascending by LastUpdated. Every binary search here
	/// relies on that order.
	/// </summary>
	public static class PRPointDataContractListExtension
	{
		public static List<PRPointDataContract> GetRange(this List<PRPointDataContract> points, DateTime rangeStart)
		{
			// Adding one tick makes the range exclusive: a point updated exactly at rangeStart is
			// skipped.
			var searchTime = rangeStart.AddTicks(1);
			var (isMatchedTime, startAt, numberInRange) = GetMatchingRangeByLastUpdated(points, searchTime);
			return isMatchedTime ? points.GetRange(startAt, numberInRange) : new List<PRPointDataContract>();
		}

		public static void SortByLastUpdated(this List<PRPointDataContract> points)
		{
			points.Sort(new LastUpdateComparer());
		}

		public static void UpdatePoint(this List<PRPointDataContract> points, PRPointDataContract updatedPoint)
		{
			// Only points whose LastUpdated is at or after the new value's time are scanned. If
			// the stored copy is newer than nothing at or after that time, nothing changes.
			var (isMatchedTime, searchStartingIndex, _) = GetMatchingRangeByLastUpdated(points, updatedPoint.LastUpdated);
			if (!isMatchedTime)
			{
				return;
			}
			for (int i = searchStartingIndex; i < points.Count; i++)
			{
				// Mnemonics are matched here without regard to case, while the dictionaries in
				// PointMap use the default case-sensitive comparer.
				if (String.Equals(points[i].Mne, updatedPoint.Mne, StringComparison.OrdinalIgnoreCase))
				{
					points[i] = updatedPoint;
					return;
				}
			}
		}

		/// <summary>
		/// Returns the first index whose LastUpdated is at or after the given time and the count to
		/// the end. If the list is empty or every point is older, it returns false. For example,
		/// with times 1, 3, 5, searching 4 gives start 2 and count 1.
		/// </summary>
		private static (Boolean isMatchedTime, Int32 startAt, Int32 numberToSearch) GetMatchingRangeByLastUpdated(List<PRPointDataContract> points, DateTime lastUpdated)
		{
			var retData = (isMatchedTime: false, startAt: -1, numberToSearch: 0);
			if (points.Any())
			{
				var thresholdIndex = points.BinarySearch(new PRPointDataContract() { LastUpdated = lastUpdated }, new LastUpdateComparer());
				thresholdIndex = (thresholdIndex < 0) ? ~thresholdIndex : thresholdIndex;//If thresholdIndex is less than 0, would mean point not found, ComplementOf allows the threshold index return to be adjusted by ComplementOf to return after the last point in the list. Else, thresholdIndex is > 0 would mean the point was found, at any one of the points that share its time.
				while (thresholdIndex > 0 && points[thresholdIndex - 1].LastUpdated == lastUpdated)
				{
					thresholdIndex--;//Steps back to the first point with that time.
				}
				if (thresholdIndex < points.Count)
				{
					retData = (isMatchedTime: true, startAt: thresholdIndex, numberToSearch: points.Count - thresholdIndex);
				}
			}

			return retData;
		}

		private class LastUpdateComparer : IComparer<PRPointDataContract>
		{
			public int Compare(PRPointDataContract point1, PRPointDataContract point2)
			{
				return DateTime.Compare(point1.LastUpdated, point2.LastUpdated);
			}
		}
	}
}
