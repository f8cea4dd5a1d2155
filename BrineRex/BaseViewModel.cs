/*
 * Holds shared static references to the app's main pages and exposes the first registered
 * navigation page's navigation as a global entry point for view models.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace BrineRex
{
    public partial class BaseViewModel : INotifyPropertyChanged
    {
        public static Page MasterPage;
        public static MultiPage<ContentPage> TabbedPage;
        public static ContentPage POSPage;

        public static List<NavigationPage> NavigationPages = new List<NavigationPage>();

        public static INavigation Navigation
        {
            get
            {
                // Always reads the first entry of NavigationPages, so an empty list makes this
                // index throw ArgumentOutOfRangeException.
                return BaseViewModel.NavigationPages[0].Navigation != null ? BaseViewModel.NavigationPages[0].Navigation : null;
            }
        }

    }
}
