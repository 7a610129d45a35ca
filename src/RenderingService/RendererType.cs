namespace Reliable.BusinessDomains.NavigationGroups.RenderingService
{
	/// <summary>
	/// The kind of renderer that shows a navigation group's points.
	/// </summary>
	public enum RendererType
	{
		Graphic,
		Table
	}
}
