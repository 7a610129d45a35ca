/*
 * Carries one point's live data across the service boundary, with the same properties as the
 * Webview stub's PRPoint. Its priority array and values are plain lists here. Only Mne, Value and
 * State are exposed through ILivePointData, so callers of the read and write classes see those
 * three unless they cast, as the tests do.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Reliable.BusinessDomains.SystemObjectProperties;

namespace Reliable.Communications.WCF.Contracts
{
	/// <summary>
	/// The live data of one point as renderers and the service's callers receive it.
	/// </summary>
	[DataContract]
	public class PRPointDataContract : ILivePointData
	{
		[DataMember]
		public string Mne { get; set; }

		[DataMember]
		public bool Manual { get; set; }

		[DataMember]
		public int TimedOverride { get; set; }

		[DataMember]
		public string Value { get; set; }

		[DataMember]
		public string Unit { get; set; }

		[DataMember]
		public int Priority { get; set; }

		[DataMember]
		public int State { get; set; }

		[DataMember]
		public bool Error { get; set; }

		[DataMember]
		public bool SupportsTimedOverride { get; set; }

		[DataMember]
		public string ObjectType { get; set; }

		/// <summary>
		/// In the tests, 17 (bits 1 and 16) gets both TimedOverride and PriorityArray written,
		/// while 0 writes neither, leaving TimedOverride 0 and PriorityArray empty.
		/// </summary>
		[DataMember]
		public int ChangeBits { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public bool BACnet { get; set; }

		/// <summary>
		/// Range reads compare against this value, and the tests show registered points listed in
		/// ascending LastUpdated order.
		/// </summary>
		[DataMember]
		public DateTime LastUpdated { get; set; }

		[DataMember]
		public int StatusBits { get; set; }

		[DataMember]
		public bool HasPriorityArray { get; set; }

		[DataMember]
		public int Security { get; set; }

		[DataMember]
		public bool HasSecurity { get; set; }

		[DataMember]
		public List<object> PriorityArray { get; set; }

		[DataMember]
		public List<string> Values { get; set; }
	}
}
