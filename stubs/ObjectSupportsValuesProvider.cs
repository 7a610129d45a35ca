// Stand-in for the object properties that tell which objects have values. The object type is the
// mnemonic's leading letters, and the types with values are given as a comma-separated list.
using System.Collections.Generic;
using System.Linq;

namespace Reliable.BusinessDomains.SystemObjectProperties.ValueReading
{
	/// <summary>
	/// Answers whether the object type of a mnemonic is one of the types with values.
	/// </summary>
	public class ObjectSupportsValuesProvider : IObjectSupportsValuesProvider
	{
		private readonly ISet<string> objectTypesWithValues;

		public ObjectSupportsValuesProvider(string objectTypesWithValues)
		{
			this.objectTypesWithValues = new HashSet<string>(objectTypesWithValues.Split(','));
		}

		public bool ObjectSupportsValues(string mnemonic)
		{
			return objectTypesWithValues.Contains(new string(mnemonic.TakeWhile(char.IsLetter).ToArray()));
		}
	}
}
