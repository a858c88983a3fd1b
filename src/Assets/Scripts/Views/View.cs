/*
 * Generic base view that sets a view model of type T, passed in or resolved from IoC, as the
 * source of a DataContext component added on first use.
 */
using System.Collections.Generic;
using Peppermint.DataBinding;
using BraviLor.Scripts.ViewModels;
using UnityEngine;

namespace BraviLor.Scripts.Views
{
    public class View<T> : BindableMonoBehaviour where T : ViewModel<T>
    {
        private IDataContext _dataContext;
        private IDataContext dataContext
        {
            get
            {
                if (_dataContext == null)
                    _dataContext = gameObject.AddComponent<DataContext>();

                return _dataContext;
            }
        }
        public T ViewModel { get; private set; }
        protected List<IBinding> Bindings;
        
        protected virtual void Init(T viewModel = null)
        {
            Bindings = new List<IBinding>();
            ViewModel = viewModel ?? IoC.Resolve<T>();

            dataContext.Source = ViewModel;
        }

        /// <summary>
        /// Init must have run before this, since ViewModel is destroyed here.
        /// </summary>
        protected virtual void OnDestroy()
        {
            BindingUtility.RemoveBinding(Bindings, dataContext);
            ViewModel.Destroy();
        }

        protected virtual void CreateBindings()
        {
            // Writes the data context straight into the backing field, replacing any context the
            // lazy getter would otherwise add.
            BindingUtility.AddBinding(Bindings, transform, out _dataContext);
        }
    }
}
