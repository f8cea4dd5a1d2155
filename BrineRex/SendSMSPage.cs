/*
 * Hosts the SMS compose screen for a list of customers, backed by a SendSMSViewModel.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;

namespace BrineRex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendSMSPage : ContentPage
    {
        public SendSMSPage(List<CustomerDto> customers)
        {
            var vm = new SendSMSViewModel(customers);

            // The view model's back action pops this page off the navigation stack.
            if (vm.GoBackToPreviousPage == null)
                vm.GoBackToPreviousPage = new Action(async () =>
                {
                    await Navigation.PopAsync();
                });

            // The view model is bound before InitializeComponent so that the XAML bindings resolve
            // against it.
            BindingContext = vm;
            InitializeComponent();
        }
    }
}
