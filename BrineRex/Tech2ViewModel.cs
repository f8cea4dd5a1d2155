/*
 * Loads the signed-in providers, preselects one from the current sale, and turns a provider choice
 * into navigation through a callback the page supplies. Loading reuses the last provider list
 * cached in SQLite; only when none exists does it call the API and cache the response.
 * AddProductToSaleOrder builds one sale item for the product and provider, appends it to the
 * shared App.SaleOrder, and refreshes the item count. It then echoes the item to whichever
 * customer display is configured.
 */
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.DtoModels;
using BrineRex.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
  public class Tech2ViewModel : CartBaseViewModel
  {
    IDeviceInfo deviceInfo;
    internal Action NavigateToOptionPage;
    internal Action<string> DisplayNotification;
    public IEloPaypointService eloPaypoint;
    PrinozoDatabase sqliteDatabase;
    public Tech2ViewModel()
    {
      Title = "* SELECT TECH/SERVER";
      sqliteDatabase = new PrinozoDatabase();
      deviceInfo = DependencyService.Get<IDeviceInfo>();
      eloPaypoint = DependencyService.Get<IEloPaypointService>();
      SelectProviderCommand = new Command(OnSelectProvider);
      LoadItemsCommand = new Command(OnLoadItems);
      // Column count comes from screen width: 720 or less gives 1, 800 gives 3, and 1080 gives 4.
      if (App.ScreenWidth <= 720) { FlowListViewColumnCount = 1; }
      else if (App.ScreenWidth > 720 && App.ScreenWidth <= 900) { FlowListViewColumnCount = 3; }
      else { FlowListViewColumnCount = 4; }
      ScrollViewHeight = App.ScreenHeight;
      // Loading starts from the constructor, before the page has assigned its callbacks.
      OnLoadItems();
    }

    private void OnSelectProvider(object obj)
    {
      if (SelectedProvider != null)
      {
        // The page must have assigned NavigateToOptionPage before this command can run with a
        // selection.
        NavigateToOptionPage.Invoke();
      }
      else
      {
        deviceInfo.ShortToast("Select other item and come back");
      }
    }

    public int FlowListViewColumnCount { get; set; }
    public int ScrollViewHeight { get; set; }

    ObservableCollection<ProviderDto> providerList;
    public ObservableCollection<ProviderDto> ProviderList
    {
      get
      {
        return providerList;
      }
      set
      {
        SetProperty(ref providerList, value);
      }
    }

    ProviderDto selectedProvider;
    public ProviderDto SelectedProvider
    {
      get
      {
        return selectedProvider;
      }
      set
      {
        // Null assignments are ignored, so once a provider is chosen, a binding that clears the
        // selection keeps the previous provider.
        if (value != null)
        {
          SetProperty(ref selectedProvider, value);
        }
      }
    }

    public Command SelectProviderCommand { get; private set; }

    public Command LoadItemsCommand { get; private set; }

    
    async Task ExecuteLoadTechsCommand()
    {
      try
      {
        IsBusy = true;
        var savedLists = sqliteDatabase.GetAllProviderLists();
        // The cached list is used in its stored order, but the fresh API response is ordered by
        // LastSignedInTime only when it is displayed, not when it is cached.
        var savedList = savedLists.LastOrDefault();
        var jsonHelper = new JsonHelpers<List<ProviderDto>>();
        if (savedList != null)
        {
          var lists = jsonHelper.JsonDeserializer(savedList.JsonStringProperty);
          ProviderList = new ObservableCollection<ProviderDto>(lists);
        }
        else
        {          
          var api = new PrinozoApi<List<ProviderDto>>();
          // DateTime.Today is sent as an invariant date-only value, so the date text in the query
          // does not depend on device settings.
          var productLists = await api.GetAsync($"providers?signedin=true&date={DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)}");
          var sqliteModel = new SqliteProviderList
          {
            JsonStringProperty = jsonHelper.JsonSerializer(productLists)
          };
          sqliteDatabase.SaveProviderList(sqliteModel);
          ProviderList = new ObservableCollection<ProviderDto>(productLists.OrderBy(x => x.LastSignedInTime));
        }
        IsBusy = false;
      }
      catch (Exception x)
      {
        IsBusy = false;
        // The null-conditional call lets a load that runs from the constructor proceed even though
        // the page has not yet set this handler.
        DisplayNotification?.Invoke("Unable to load providers"+ Environment.NewLine + x.Message);
      }
    }

    private async void OnLoadItems()
    {
      // Awaiting the load ensures ProviderList is filled before the previous provider is looked
      // up.
      await ExecuteLoadTechsCommand();
      //if previouis tech already exists,then chose that toechby default
      if (App.BusinessType == "NativeRestaurant")
      {
        var previousOrderItem = App.SaleOrder.SaleOrderItems.Where(x => x.ProductId > 0).FirstOrDefault();
        if (previousOrderItem != null && ProviderList != null)
        {
          // If no provider matches, FirstOrDefault yields null, which the setter ignores, so any
          // current selection stays.
          SelectedProvider = ProviderList.Where(x => x.Id == previousOrderItem.ProviderId).FirstOrDefault();
        }
      }
    }

    internal void AddProductToSaleOrder(ProductDto productDto,ProviderDto providerDto)
    {
      var product = productDto;
      if (product != null)
      {
        var saleOrderItem = new SaleOrderItemDto
        {
          Id = 0,
          ProductId = product.Id,
          CreatedOn = DateTime.Now,
          Name = product.Name,
          Quantity = 1.0M,
          UnitPrice = product.Price,
          UnitPriceBeforeDiscount = product.Price,
          SaleTaxRate = product.SaleTaxRate,
          StandardCost = product.StandardCost,
          PrinterName = product.PrinterName,
          ServicePrinted = false,
          IsGiftCard = product.IsGiftCard
        };

        // providerDto is dereferenced without a check; the page passes SelectedProvider, which
        // OnSelectProvider has already confirmed is non-null.
        saleOrderItem.ProviderId = providerDto.Id;
        saleOrderItem.ProviderName = providerDto.Name;
        // Values are computed before the item is added because the display calls below read
        // SubtotalBeforeTax.
        saleOrderItem.ComputeValues();
        App.SaleOrder.SaleOrderItems.Add(saleOrderItem);
        // The count is the sum of quantities across all items; for example, three items of 1.0
        // give 3.0.
        App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
        // The Elo display takes precedence over POSX, and the HP display is used only when neither
        // flag is set.
        if (App.UseEloPaypoint)
        {
          eloPaypoint.ShowCustomerDisplay(saleOrderItem.Name??"", $"{saleOrderItem.SubtotalBeforeTax:c}+");
        }
        else if(App.UsePOSX)
        {
                     // The VFD text carries a trailing "+", while the LCD model's content is the
                     // bare currency amount.
                     VFDService.Print(saleOrderItem.Name, $"{saleOrderItem.SubtotalBeforeTax:c}+");
          VFDdata model = new VFDdata();
          model.type = "text";
          model.title = saleOrderItem.Name ?? "";
          model.content = $"{saleOrderItem.SubtotalBeforeTax:c}";
          VFDService.PrintViceLCD(model);
        }
        else
        {
          HPCFDService.PrintHPCDF(new HPCFDdata { Name = saleOrderItem.NameNotes, Amount = saleOrderItem.SubtotalBeforeTax, ImageUrl = CFDEnum.ShoppingCart.ToString() });
        }
      }
    }
  }
}
