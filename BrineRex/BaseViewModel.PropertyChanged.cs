/*
 * Holds the view-model state shared by the screens (title, subtitle, icon, busy flags and a
 * load-more flag) and tells bound views when any of it changes through INotifyPropertyChanged.
 * Every setter goes through SetProperty, which stores the value and raises PropertyChanged only
 * when the value actually differs. IsBusy keeps IsNotBusy as its inverse, and IsNotBusy can only
 * be set from inside this class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BrineRex
{
    public partial class BaseViewModel : INotifyPropertyChanged
    {
        public BaseViewModel()
        {

        }

        public const string TitlePropertyName = "Title";
        public const string SubtitlePropertyName = "Subtitle";
        private string icon;
        public const string IconPropertyName = "Icon";
        private bool isBusy;
        public const string CanLoadMorePropertyName = "CanLoadMore";
        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value, TitlePropertyName); }
        }

        string subtitle = string.Empty;
        public string Subtitle
        {
            get { return subtitle; }
            set { SetProperty(ref subtitle, value, SubtitlePropertyName); }
        }

        /// <summary>
        /// Starts true to match isBusy's default of false, so the two flags agree before any setter
        /// runs.
        /// </summary>
        bool isNotBusy = true;

        public string Icon
        {
            get { return icon; }
            set { SetProperty(ref icon, value, IconPropertyName); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                // SetProperty returns true only on a real change, so IsNotBusy follows only then.
                // For example, setting IsBusy from false to true raises "IsBusy" (the name comes
                // from CallerMemberName), then IsNotBusy becomes false and raises "IsNotBusy".
                if (SetProperty(ref isBusy, value))
                    IsNotBusy = !isBusy;
            }
        }
        public bool IsNotBusy
        {
            get { return isNotBusy; }
            private set { SetProperty(ref isNotBusy, value); }
        }

        bool canLoadMore = true;
        public bool CanLoadMore
        {
            get { return canLoadMore; }
            set { SetProperty(ref canLoadMore, value, CanLoadMorePropertyName); }
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Uses the type's default equality to compare the values, so an equal value is ignored and
        /// raises nothing. Otherwise the order is: store the value, run onChanged, then notify, so
        /// handlers already see the new value.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion

        /// <summary>
        /// Does nothing when there are no subscribers, because of the null-conditional invoke.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
