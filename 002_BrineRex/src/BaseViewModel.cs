using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace BrineRex
{
    /// <summary>
    /// Base for view models: raises PropertyChanged only when a property value actually changes,
    /// and holds static page and navigation references shared by all view models.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        string _title = string.Empty;
        string _subTitle = string.Empty;
        string _icon = null;
        bool _isBusy = false;

        public static Page MasterPage;
        public static MultiPage<ContentPage> TabbedPage;
        public static ContentPage POSPage;

        public static List<NavigationPage> NavigationPages = new List<NavigationPage>();

        public static INavigation Navigation
        {
            get
            {
                // Throws if NavigationPages is empty, so a navigation page must be added before
                // this is read. The null check adds nothing, since either branch returns the same
                // value.
                return BaseViewModel.NavigationPages[0].Navigation != null ? BaseViewModel.NavigationPages[0].Navigation : null;
            }
        }


        public string Title {
            get { return _title; }
            set { SetProperty (ref _title, value); }
        }

        public string Subtitle {
            get { return _subTitle; }
            set { SetProperty (ref _subTitle, value); }
        }

        public string Icon {
            get { return _icon; }
            set { SetProperty (ref _icon, value); }
        }

        public bool IsBusy {
            get { return _isBusy; }
            set { SetProperty (ref _isBusy, value); }
        }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the old one under the type's
        /// default equality. onChanged runs after the store and before PropertyChanged, so handlers
        /// see the new value.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
                                        [CallerMemberName]string propertyName = "",
                                        Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals (backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke ();
            OnPropertyChanged (propertyName);
            return true;
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged.Invoke (this, new PropertyChangedEventArgs (propertyName));
        }
        #endregion
    }
}
