namespace Reliable.BusinessDomains.SystemObjectProperties.ValueReading
{
	/// <summary>
	/// Tells whether the object behind a mnemonic has a value to show.
	/// </summary>
	public interface IObjectSupportsValuesProvider
	{
		bool ObjectSupportsValues(string mnemonic);
	}
}
