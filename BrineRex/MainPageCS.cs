/*
 * Builds a code-only master-detail shell. MasterPage supplies the menu and ContactsPageCS is the
 * first detail. Tapping a menu item replaces the detail with a new NavigationPage wrapping an
 * instance of that item's TargetType. Popover mode is set only on UWP.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
    public class MainPageCS : MasterDetailPage
    {

        MasterPage masterPage;

        public MainPageCS()
        {
            masterPage = new MasterPage();
            Master = masterPage;

            Detail = new NavigationPage(new ContactsPageCS());

            masterPage.ListView.ItemSelected += OnItemSelected;

            if (Device.RuntimePlatform == Device.UWP)
            {
                MasterBehavior = MasterBehavior.Popover;
            }
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                masterPage.ListView.SelectedItem = null;
                IsPresented = false;
            }
        }
    }
}
