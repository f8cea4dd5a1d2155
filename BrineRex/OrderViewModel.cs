/*
 * Loads product categories from the remote API for the order screen and exposes them as a bindable
 * collection. LoadItemsCommand runs ExecuteLoadCategories. That method ignores calls made while
 * IsBusy is set, fetches the list, keeps it in catBuffer and wraps it in a new
 * ObservableCollection, so bindings see one Categories change. On a failure, the
 * DisplayNotification callback set by the owner shows a message.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using System.Net.Http;
using Newtonsoft.Json;

namespace BrineRex
{
    public class OrderViewModel : BaseViewModel
    {
        public OrderViewModel()
        {
            Title = "ORDER";
            // Starts as an empty list so catBuffer has a value before the first load finishes.
            catBuffer = new List<CategoryDto>();
        }

        public Action<string> DisplayNotification;
        int flowListViewColumnCount;
        ObservableCollection<CategoryDto> categories;
        List<CategoryDto> catBuffer;
        
        Command loadItemsCommand;

        public int FlowListViewColumnCount
        {
            get { return flowListViewColumnCount; }
            set
            {
                SetProperty(ref flowListViewColumnCount, value);
            }
        }

        public ObservableCollection<CategoryDto> Categories
        {
            get { return categories; }
            set
            {
                SetProperty(ref categories, value);
            }
        }

        public Command LoadItemsCommand
        {
            get
            {
                // Created on first read and reused afterwards, so bindings always get the same
                // Command instance.
                return loadItemsCommand ?? (loadItemsCommand = new Command(async () => await ExecuteLoadCategories()));
            }
        }


        async Task ExecuteLoadCategories()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                var x = new PrinozoApi<List<CategoryDto>>();
                catBuffer = await x.GetAsync("categories");
                Categories = new ObservableCollection<CategoryDto>(catBuffer);
            }
            catch
            {
                // The owner must assign DisplayNotification before loading, since it is invoked
                // directly here.
                DisplayNotification("Unable to load categories");

            }
            // Reached after both success and a caught failure, so the busy flag is cleared either
            // way.
            IsBusy = false;
        }
    }
}
