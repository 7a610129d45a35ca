// Stand-in for the point types of the Webview point service (RCWebviewServiceLib), the outside
// server that reads and writes the controllers' points. Its collections are indexed from 1, but
// PriorityArray from 0.
using System;
using System.Collections.Generic;

namespace RCWebviewServiceLib
{
	/// <summary>
	/// One point of a controller as the service holds it.
	/// </summary>
	public class PRPoint
	{
		public string Mne { get; set; }
		public bool Manual { get; set; }
		public int TimedOverride { get; set; }
		public string Value { get; set; }
		public string Unit { get; set; }
		public int Priority { get; set; }
		public int State { get; set; }
		public bool Error { get; set; }
		public bool SupportsTimedOverride { get; set; }
		public string ObjectType { get; set; }
		public int ChangeBits { get; set; }
		public string Description { get; set; }
		public bool BACnet { get; set; }
		public DateTime LastUpdated { get; set; }
		public int StatusBits { get; set; }
		public bool HasPriorityArray { get; set; }
		public int Security { get; set; }
		public bool HasSecurity { get; set; }
		public PriorityArray PriorityArray { get; set; } = new PriorityArray();
		public PRValueCollection Values { get; set; }

		internal PRPoint Copy()
		{
			var copy = (PRPoint)MemberwiseClone();
			copy.PriorityArray = new PriorityArray();
			copy.PriorityArray.AddRange(PriorityArray);
			return copy;
		}
	}

	/// <summary>
	/// The values at each priority of a point, indexed from 0.
	/// </summary>
	public class PriorityArray : List<object>
	{
	}

	/// <summary>
	/// A list of points, indexed from 1.
	/// </summary>
	public class PRPointCollection
	{
		private readonly List<PRPoint> points = new List<PRPoint>();

		public int Count => points.Count;

		public PRPoint this[int index] => points[index - 1];

		public void Add(PRPoint point)
		{
			points.Add(point);
		}
	}

	/// <summary>
	/// The named values of a point, indexed from 1.
	/// </summary>
	public class PRValueCollection
	{
		private readonly List<PRValue> values = new List<PRValue>();

		public int Count => values.Count;

		public PRValue this[int index] => values[index - 1];
	}

	/// <summary>
	/// One named value of a point.
	/// </summary>
	public class PRValue
	{
		public string Name { get; set; }
	}
}
