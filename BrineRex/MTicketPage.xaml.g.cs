using System.Xml.Linq;
using global::Xamarin.Forms;

[assembly: global::Xamarin.Forms.Xaml.XamlResourceIdAttribute("BrineRex.Pages.MTicketPage.xaml", "Pages/MTicketPage.xaml", typeof(global::BrineRex.MTicketPage))]

namespace BrineRex
{
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Pages\\MTicketPage.xaml")]
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute (global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class MTicketPage : global::Xamarin.Forms.ContentPage
	{
		private void __InitComponentRuntime ()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof(global::BrineRex.MTicketPage));
			CustomerPhoneEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry> (this, "CustomerPhoneEntry");
			OrderNotesEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry> (this, "OrderNotesEntry");
			carSelect = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::ImageCircle.Forms.Plugin.Abstractions.CircleImage> (this, "carSelect");
			scrollUpTicket = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::ImageCircle.Forms.Plugin.Abstractions.CircleImage> (this, "scrollUpTicket");
			resetTicket = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::ImageCircle.Forms.Plugin.Abstractions.CircleImage> (this, "resetTicket");
			ticketScrollView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ScrollView> (this, "ticketScrollView");
			ticketListView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView> (this, "ticketListView");
			DiscountEntry = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry> (this, "DiscountEntry");
		}
	}
}
