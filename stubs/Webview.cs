// Stand-in for the Webview point service (RCWebviewServiceLib), the outside server that reads and
// writes the controllers' points. Every instance reaches the same in-memory state, as one running
// service would.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RCWebviewServiceLib
{
	/// <summary>
	/// Keeps the points of each system, the point reports that list them, and the points written
	/// under each process id.
	/// </summary>
	public class Webview
	{
		private static readonly object sync = new object();
		private static readonly Dictionary<(int, string), PRPoint> points = new Dictionary<(int, string), PRPoint>();
		private static readonly Dictionary<(int, string), ISet<string>> reports = new Dictionary<(int, string), ISet<string>>();
		private static readonly Dictionary<(int, string, string), List<PRPoint>> setPointStatuses = new Dictionary<(int, string, string), List<PRPoint>>();

		public void AddPointsReport(int systemId, string reportId, PRPointCollection pointCollection)
		{
			lock (sync)
			{
				var mnemonics = new HashSet<string>();
				for (int i = 1; i <= pointCollection.Count; i++)
				{
					mnemonics.Add(GetPoint(systemId, pointCollection[i].Mne).Mne);
				}
				reports[(systemId, reportId)] = mnemonics;
			}
		}

		public void DeletePointsReport(int systemId, string reportId)
		{
			lock (sync)
			{
				reports.Remove((systemId, reportId));
			}
		}

		public void DeleteSetPointStatus(int systemId, string reportId, string processId)
		{
			lock (sync)
			{
				setPointStatuses.Remove((systemId, reportId, processId));
			}
		}

		public void GetPointsReport(int systemId, string reportId, ref PRPointCollection pointCollection)
		{
			lock (sync)
			{
				var current = new PRPointCollection();
				for (int i = 1; i <= pointCollection.Count; i++)
				{
					current.Add(GetPoint(systemId, pointCollection[i].Mne).Copy());
				}
				pointCollection = current;
			}
		}

		public PRPointCollection GetPointsReportByRange(int systemId, string reportId, DateTime since)
		{
			lock (sync)
			{
				var changed = new PRPointCollection();
				if (reports.TryGetValue((systemId, reportId), out var mnemonics))
				{
					foreach (var point in mnemonics.Select(mne => GetPoint(systemId, mne)).Where(point => point.LastUpdated >= since))
					{
						changed.Add(point.Copy());
					}
				}
				return changed;
			}
		}

		/// <summary>
		/// Writes Value and Manual, TimedOverride only with change bit 1 and PriorityArray only with
		/// change bit 16. The write completes at once.
		/// </summary>
		public void SetPoints(int systemId, string reportId, PRPointCollection pointCollection, string processId)
		{
			lock (sync)
			{
				var written = new List<PRPoint>();
				for (int i = 1; i <= pointCollection.Count; i++)
				{
					var source = pointCollection[i];
					var point = GetPoint(systemId, source.Mne);
					point.Value = source.Value;
					point.Manual = source.Manual;
					if ((source.ChangeBits & 1) != 0)
					{
						point.TimedOverride = source.TimedOverride;
					}
					if ((source.ChangeBits & 16) != 0)
					{
						point.PriorityArray = new PriorityArray();
						point.PriorityArray.AddRange(source.PriorityArray);
					}
					point.LastUpdated = DateTime.UtcNow;
					written.Add(point.Copy());
				}
				setPointStatuses[(systemId, reportId, processId)] = written;
			}
		}

		public PRPointCollection SetPointsStatus(int systemId, string reportId, string processId)
		{
			lock (sync)
			{
				var status = new PRPointCollection();
				if (setPointStatuses.TryGetValue((systemId, reportId, processId), out var written))
				{
					written.ForEach(point => status.Add(point.Copy()));
				}
				return status;
			}
		}

		private static PRPoint GetPoint(int systemId, string mnemonic)
		{
			if (!points.TryGetValue((systemId, mnemonic), out var point))
			{
				point = new PRPoint { Mne = mnemonic, Value = string.Empty, LastUpdated = DateTime.UtcNow };
				points[(systemId, mnemonic)] = point;
			}
			return point;
		}
	}
}
