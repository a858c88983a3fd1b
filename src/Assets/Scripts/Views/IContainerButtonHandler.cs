namespace BraviLor.Scripts.Views
{
    /// <summary>
    /// Declares no members of its own.
    /// </summary>
    public interface IContainerButtonHandler
    {
    }
}
