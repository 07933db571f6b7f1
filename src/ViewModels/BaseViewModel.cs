/*
 * Base for view models that raise PropertyChanged when bound values change, with IsBusy and Title
 * as shared properties and DataStore resolved from DependencyService on every read.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Xamarin.Forms;
using DrareVia.Services;

namespace DrareVia.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool isBusy = false;

        private string title = string.Empty;

        public BaseViewModel()
        {
        }

        public IDataStore<Models.Item> DataStore => DependencyService.Get<IDataStore<Models.Item>>();

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "",
            System.Action onChanged = null)
        {
            // Equal values, by the type's default comparer, return false and raise nothing;
            // otherwise the store is written, onChanged runs, then PropertyChanged fires.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler first means the null check and the call use the same delegate
            // even if a subscriber detaches in between.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
