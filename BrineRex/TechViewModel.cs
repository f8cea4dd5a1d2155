/*
 * Lets staff pick the tech or server for the current sale and adds products to the shared
 * App.SaleOrder under that provider. Construction sets the grid column count from the screen width
 * and starts loading today's signed-in providers without waiting for them. Each load flags late
 * sign-ins, sorts the list, and caches it as JSON in SQLite. In NativeRestaurant mode the provider
 * of an existing order item is preselected. Adding a product appends a line item, recounts the
 * cart quantity, and echoes the item on one customer display.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
    public class TechViewModel : CartBaseViewModel
    {
        internal System.Action NavigateToOptionPage;
        internal System.Action<string> DisplayNotification;
        private BrineRex.Interfaces.IDeviceInfo deviceInfo;
        public BrineRex.Interfaces.IEloPaypointService eloPaypoint;
        private PrinozoDatabase sqliteDatabase;

        public TechViewModel()
        {
            Title = "SELECT TECH/SERVER";
            sqliteDatabase = new PrinozoDatabase();
            deviceInfo = DependencyService.Get<BrineRex.Interfaces.IDeviceInfo>();
            eloPaypoint = DependencyService.Get<Interfaces.IEloPaypointService>();
            SelectProviderCommand = new Command(OnSelectProvider);
            LoadItemsCommand = new Command(OnLoadItems);

            // For example, a width of 720 gives 1 column, 800 gives 3, and 1080 gives 4.
            if (App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
            }
            else if (App.ScreenWidth > 720 && App.ScreenWidth <= 900)
            {
                FlowListViewColumnCount = 3;
            }
            else
            {
                FlowListViewColumnCount = 4;
            }
            ScrollViewHeight = App.ScreenHeight;
            // OnLoadItems is async void and is not awaited here, so ProviderList stays null until
            // the request finishes.
            OnLoadItems();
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
                // A null value is ignored, so once a provider is chosen the selection can be
                // replaced but never cleared through this setter.
                if (value != null)
                    SetProperty(ref selectedProvider, value);
            }
        }
        private void OnSelectProvider(object obj)
        {
            // Navigation only happens with a provider chosen; otherwise the user gets a toast and
            // stays on the page.
            if(selectedProvider != null)
                this.NavigateToOptionPage();
            else
                deviceInfo.ShortToast("Select other item and come back");
        }

        public Command SelectProviderCommand { get; private set; }
        public Command LoadItemsCommand { get; private set; }

        async Task ExecuteLoadTechsCommand()
        {
            try
            {
                IsBusy = true;
                var prinozoApi = new PrinozoApi<List<ProviderDto>>();
                // The date goes into the query as DateTime.Today in the invariant yyyy-MM-dd form,
                // so the server sees the same date text on any device culture.
                var result = await prinozoApi.GetAsync(string.Format("providers?signedin=true&date={0}", DateTime.Today.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)));

                foreach (var item in result)
                {
                    // The comparison is strict, so someone who signed in exactly at
                    // App.StartWorkTime is not tardy.
                    if (item.LastSignedInTime > App.StartWorkTime)
                        item.IsTardy = true;
                }
                // The list is ordered by sign-in time, earliest first, and replacing the
                // collection raises a property change for the bound list.
                ProviderList = new ObservableCollection<ProviderDto>(result.OrderBy(x => x.LastSignedInTime));

                var jsonHelp = new JsonHelpers<List<ProviderDto>>();
                // An empty result leaves the SQLite cache untouched, so the last non-empty list
                // stays stored.
                if (ProviderList.Any())
                {
                    var providerJson = jsonHelp.JsonSerializer(ProviderList.ToList());
                    // The last stored row is overwritten in place, so repeated loads keep updating
                    // one cached list instead of adding rows; a new row is written only when none
                    // exists.
                    var sqliteLastProviderList = sqliteDatabase.GetAllProviderLists().LastOrDefault();
                    if (sqliteLastProviderList != null)
                    {
                        sqliteLastProviderList.JsonStringProperty = providerJson;
                        sqliteDatabase.SaveProviderList(sqliteLastProviderList);
                    }
                    else
                    {
                        sqliteDatabase.SaveProviderList(new SqliteProviderList { JsonStringProperty = providerJson });
                    }
                }
                IsBusy = false;
            }
            catch (Exception ex)
            {
                // IsBusy is reset on this path too, so a failed request does not leave the busy
                // indicator showing.
                IsBusy = false;
                DisplayNotification("Unable to load providers" + Environment.NewLine + ex.Message);
            }
        }

        async void OnLoadItems()
        {
            await ExecuteLoadTechsCommand();
            if (App.BusinessType == "NativeRestaurant")
            {
                // Only the first item with a ProductId above zero is used to find the provider to
                // preselect. If no provider has that Id, null reaches SelectedProvider, which
                // ignores it.
                var previousOrderItem = App.SaleOrder.SaleOrderItems.Where(x => x.ProductId > 0).FirstOrDefault();
                if (previousOrderItem != null && ProviderList != null)
                    SelectedProvider = ProviderList.Where(x => x.Id == previousOrderItem.ProviderId).FirstOrDefault();
            }
        }
        internal void AddProductToSaleOrder(ProductDto productDto, ProviderDto providerDto)
        {
            var val = productDto;
            // A null product adds nothing. providerDto is read without a null check, so a provider
            // must be passed.
            if (val != null)
            {
                var saleOrderItemDto = new SaleOrderItemDto
                {
                    Id = 0,
                    ProductId = val.Id,
                    CreatedOn = DateTime.Now,
                    Name = val.Name,
                    Quantity = 1,
                    UnitPrice = val.Price,
                    UnitPriceBeforeDiscount = val.Price,
                    SaleTaxRate = val.SaleTaxRate,
                    StandardCost = val.StandardCost,
                    PrinterName = val.PrinterName,
                    ServicePrinted = false,
                    IsGiftCard = val.IsGiftCard
                };
                saleOrderItemDto.ProviderId = providerDto.Id;
                saleOrderItemDto.ProviderName = providerDto.Name;
                // Totals are computed before the item is added, because the display calls below
                // read SubtotalBeforeTax.
                saleOrderItemDto.ComputeValues();

                App.SaleOrder.SaleOrderItems.Add(saleOrderItemDto);
                // The cart count is the sum of quantities, not the number of lines. For example,
                // existing lines of 2 and 1 plus this 1 give 4.
                App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
                // Exactly one display is updated. Elo takes priority over POSX, and the HP display
                // is the fallback. The first two show the amount with a trailing "+".
                if (App.UseEloPaypoint)
                {
                    eloPaypoint.ShowCustomerDisplay(saleOrderItemDto.Name ?? "", string.Format("{0:c}+", saleOrderItemDto.SubtotalBeforeTax));
                }
                else if (App.UsePOSX)
                {
                    VFDService.Print(saleOrderItemDto.Name, string.Format("{0:c}+", saleOrderItemDto.SubtotalBeforeTax));
                    
                    // POSX also sends a second payload to the Vice LCD, with the same amount but
                    // without the "+".
                    var viceLcdModel = new VFDdata()
                    {
                        type = "text",
                        title = saleOrderItemDto.Name ?? "",
                        content = string.Format("{0:c}", saleOrderItemDto.SubtotalBeforeTax)
                    };
                    VFDService.PrintViceLCD(viceLcdModel);
                }
                else
                    HPCFDService.PrintHPCDF(new HPCFDdata() { Name = saleOrderItemDto.NameNotes, Amount = saleOrderItemDto.SubtotalBeforeTax, ImageUrl = CFDEnum.ShoppingCart.ToString() });
            }
        }
    }
}
