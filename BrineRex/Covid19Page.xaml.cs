/*
 * Code-behind for a page that loads its XAML layout when built and, when its back button is
 * clicked, closes as a modal page.
 */
using System;
using Plugin.SimpleAudioPlayer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineRex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Covid19Page: ContentPage
	{
        public Covid19Page ()
		{
			InitializeComponent ();
        }

        async void backBtn_Clicked(object sender, EventArgs e)
        {
            // Removes the topmost modal page, so this only returns the user if this page was
            // pushed modally.
            await Navigation.PopModalAsync();
        }
    }
}
