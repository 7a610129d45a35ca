namespace Reliable.BusinessDomains.SystemObjectProperties
{
	/// <summary>
	/// A live point as the read and write classes hand it to their callers.
	/// </summary>
	public interface ILivePointData
	{
		string Mne { get; }

		string Value { get; }

		int State { get; }
	}
}
