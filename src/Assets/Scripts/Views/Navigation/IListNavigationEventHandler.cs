namespace BraviLor.Scripts.Views.Navigation
{
    public interface IListNavigationEventHandler
    {
    }
}
