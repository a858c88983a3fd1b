using BraviLor.Scripts.Utilities.LeanTouchHelpers;

namespace BraviLor.Scripts.Views
{
    /// <summary>
    /// Adds no members beyond those of ILeanTouchHandler.
    /// </summary>
    public interface IContainerLeanTouchHandler : ILeanTouchHandler
    {
    }
}
