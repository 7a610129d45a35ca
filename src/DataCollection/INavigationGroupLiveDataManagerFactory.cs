/*
 * Declares the factory contract that creates one live-data manager for each navigation group id.
 */
namespace Reliable.BusinessDomains.NavigationGroupLiveData.DataCollection
{
    public interface INavigationGroupLiveDataManagerFactory
    {
        INavigationGroupManager GetNew(int navigationGroupId);
    }
}
