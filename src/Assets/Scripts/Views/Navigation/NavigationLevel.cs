namespace BraviLor.Scripts.Views.Navigation
{
    public enum NavigationLevel
    {
        /// <summary>
        /// Closed is zero, so a default-initialised value reads as Closed.
        /// </summary>
        Closed = 0,
        Root = 1,
        SubMenu = 2
    }
}
