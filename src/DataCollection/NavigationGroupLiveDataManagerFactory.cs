/*
 * Creates a navigation group's live-data manager, giving each one its own PointMap built from the
 * registrar and value provider supplied at construction. Groups therefore share those services but
 * not their point data.
 */
using Reliable.BusinessDomains.NavigationGroups.RenderingService;
using Reliable.BusinessDomains.SystemObjectProperties.ValueReading;

namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataCollection
{
    public class NavigationGroupLiveDataManagerFactory : INavigationGroupLiveDataManagerFactory
    {
        private readonly IObjectSupportsValuesProvider objectSupportValuesProvider;
        private readonly ISystemObjectRegistrar systemObjectRegistrar;

        public NavigationGroupLiveDataManagerFactory(ISystemObjectRegistrar systemObjectRegistrar,
            IObjectSupportsValuesProvider objectSupportValuesProvider)
        {
            this.systemObjectRegistrar = systemObjectRegistrar;
            this.objectSupportValuesProvider = objectSupportValuesProvider;
        }

        public INavigationGroupManager GetNew(int navigationGroupId)
        {
            // Each call builds a new manager; callers keep it, as the service manager does for
            // each group id.
            return new NavigationGroupLiveDataManager(navigationGroupId,
                new PointMap(systemObjectRegistrar, objectSupportValuesProvider));
        }
    }
}
