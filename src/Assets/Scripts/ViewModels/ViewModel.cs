using Peppermint.DataBinding;
using UnityEngine;

namespace BraviLor.Scripts.ViewModels
{
    public interface IViewModel
    {
    }
    
    /// <summary>
    /// A class that serves as the source of the data to bind a view to.
    /// Derived from <see cref="BindableObject"/>.
    /// </summary>
    public class ViewModel<T> : BindableObject, IViewModel
    {
        protected ViewModel()
        {
            // The key is the full name of T, so every instance of one view model type shares one
            // name.
            string viewModelName = typeof(T).FullName;

            // Add this instance as a source only when no source is registered under its name yet.
            if (BindingManager.Instance.GetSource(viewModelName) == null)
                BindingManager.Instance.AddSource(this, viewModelName);
        }

        /// <summary>
        /// The source is removed only when the garbage collector finalizes the instance, not in
        /// Destroy.
        /// </summary>
        ~ViewModel()
        {
            BindingManager.Instance.RemoveSource(this);
        }

        public virtual void Destroy()
        {
            // You can implement Destroy method in your derived class.
            Debug.LogWarning($"Destroy method of {typeof(T).Name} is not implemented!");
        }
    }
}
