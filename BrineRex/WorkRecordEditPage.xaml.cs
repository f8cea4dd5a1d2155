/*
 * Wraps a work record in an edit view model, binds it as this page's context and makes the model's
 * return callback pop this page off the navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrineRex.DtoModels;

namespace BrineRex
{	
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class WorkRecordEditPage : ContentPage
	{
		WorkRecordEditViewModel vm;
		public WorkRecordEditPage (ProviderWorkRecordDto providerWorkRecordDto)
		{
			vm = new WorkRecordEditViewModel (providerWorkRecordDto);
			if (vm.ReturnToPreviousPage == null)
			{
			    vm.ReturnToPreviousPage = async () =>
			    {
			        await Navigation.PopAsync();
			    };
			}

			// The context is set before InitializeComponent so XAML bindings resolve against the
			// view model as they load.
			BindingContext = vm;
			InitializeComponent ();
		}
	}
}
