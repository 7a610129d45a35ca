/*
 * Tests the GetRange and UpdatePoint list extensions on points ordered by LastUpdated, where
 * several points share a timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reliable.Communications.WCF.Contracts;
using Xunit;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.Tests
{
	public class PRPointDataContractListExtensionTests
	{
		private static readonly DateTime Start = new DateTime(2026, 1, 1);

		[Fact]
		public void RangeAndUpdateStartAtTheFirstOfPointsThatShareALastUpdated()
		{
			// A is at Start, and B through E share Start plus one tick.
			var points = new[] { "A", "B", "C", "D", "E" }
				.Select((mne, i) => new PRPointDataContract { Mne = mne, LastUpdated = i == 0 ? Start : Start.AddTicks(1) }).ToList();

			// Start itself is excluded, so the range begins at B, the first of the points sharing
			// the later timestamp.
			Assert.Equal(new[] { "B", "C", "D", "E" }, points.GetRange(Start).Select(point => point.Mne));

			// B is found among four points with the same LastUpdated, and the value at index 1
			// shows it was updated in place.
			points.UpdatePoint(new PRPointDataContract { Mne = "B", Value = "new", LastUpdated = Start.AddTicks(1) });
			Assert.Equal("new", points[1].Value);
		}
	}
}
