/*
 * Shows the list products of one category, narrows them with a name search, lets the user pick one
 * item, and adds that item to the shared App sale order. Selecting fills SelectedListProduct, and
 * the owning page then calls AddProductToSaleOrder. That call builds a one-unit order item,
 * recomputes the cart quantity and echoes the item to the customer display chosen by the App
 * flags. The constructor resolves the device, paypoint and file services and wires the download
 * toast, and a static field keeps only the most recent instance subscribed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using Xamarin.Forms;

namespace BrineRex
{
    internal class ListProductViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Invoked by OnGoToNextStep only when a product is selected; it is called without a null
        /// check, so the owner must assign it before GoToNextStepCommand runs.
        /// </summary>
        internal System.Action NavigateToNextStep;

        internal System.Action<string> DisplayNotification;

        private readonly IDeviceInfo deviceInfo;

        public readonly IEloPaypointService eloPaypoint;

        public readonly IFileOperation fileService;

        public CategoryDto _cat;

        private ObservableCollection<ListProductDto> listProducts;

        private ListProductDto selectedListProduct;

        private bool isCartIconVisible;

        private string searchName;

        /// <summary>
        /// Static, so it is shared by all instances and points at the one instance currently
        /// attached to OnFileDownloaded.
        /// </summary>
        private static ListProductViewModel subscribedViewModel;

        public ListProductViewModel(CategoryDto cat)
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            fileService = DependencyService.Get<IFileOperation>();
            // Only the latest view model stays subscribed; the previous one is detached so the file
            // service no longer keeps it alive.
            if (subscribedViewModel != null)
            {
                subscribedViewModel.fileService.OnFileDownloaded -= subscribedViewModel.FileOperation_OnFileDownloaded;
            }
            fileService.OnFileDownloaded += FileOperation_OnFileDownloaded;
            subscribedViewModel = this;

            GoToNextStepCommand = new Command((s) => OnGoToNextStep(s));
            LoadItemsCommand = new Command(ExecuteLoadListProducts);

            ListProducts = new ObservableCollection<ListProductDto>();

            _cat = cat;
            Title = cat.Name;

            // Width breakpoints: for example, 720 gives one column with the cart icon shown, 1000
            // gives three columns and 1280 gives four, and both wider layouts hide the icon.
            if (App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
                IsCartIconVisible = true;
            }
            else if (App.ScreenWidth > 720 && App.ScreenWidth <= 1200)
            {
                FlowListViewColumnCount = 3;
                IsCartIconVisible = false;
            }
            else
            {
                FlowListViewColumnCount = 4;
                IsCartIconVisible = false;
            }

            ScrollViewHeight = App.ScreenHeight;
        }

        private void FileOperation_OnFileDownloaded(object sender, DownloadEventArgs e)
        {
            // The toast is posted to the main thread whatever thread raised the download event.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (e.FileSaved)
                {
                    deviceInfo.ShortToast("Images successfully downloaded.");
                }
                else
                {
                    deviceInfo.ShortToast("Image downloads: Please allow app to access storage");
                }
            });
        }

        private void OnGoToNextStep(object obj)
        {
            if (SelectedListProduct != null)
            {
                NavigateToNextStep.Invoke();
            }
            else
            {
                deviceInfo.ShortToast("Select other item and come back");
            }
        }

        /// <summary>
        /// Copies only Note and Price of each category modifier into new ModifierDto objects;
        /// cat.Modifiers must be non-null or the loop throws.
        /// </summary>
        private List<ModifierDto> GetCatModifiers(CategoryDto cat)
        {
            var result = new List<ModifierDto>();
            foreach (var catModifier in cat.Modifiers)
            {
                result.Add(new ModifierDto { Note = catModifier.Note, Price = catModifier.Price });
            }

            return result;
        }

        public int FlowListViewColumnCount { get; set; }

        public int ScrollViewHeight { get; set; }

        public ObservableCollection<ListProductDto> ListProducts
        {
            get => listProducts;
            set => SetProperty(ref listProducts, value);
        }

        public ListProductDto SelectedListProduct
        {
            get { return selectedListProduct; }
            set
            {
                // Null assignments are ignored, so the previous selection is kept.
                if (value != null)
                {
                    SetProperty(ref selectedListProduct, value);
                }
            }
        }

        public bool IsCartIconVisible
        {
            get { return isCartIconVisible; }
            set
            {
                SetProperty(ref isCartIconVisible, value);
            }
        }

        public string SearchName
        {
            get => searchName;
            set
            {
                searchName = value;
                OnPropertyChanged(nameof(SearchName));

                // Both sides are lowercased before a substring test, so "ice" matches "Iced Tea".
                // A null or empty search restores the full category list. Each case assigns a new
                // collection, which raises a ListProducts change.
                if (!string.IsNullOrEmpty(searchName))
                {
                    var filteredProducts = _cat.ListProducts
                        .Where(x => x.Name.ToLower().Contains(searchName.ToLower()))
                        .ToList();
                    ListProducts = new ObservableCollection<ListProductDto>(filteredProducts);
                }
                else
                {
                    ListProducts = new ObservableCollection<ListProductDto>(_cat.ListProducts);
                }
            }
        }

        public Command GoToNextStepCommand { get; private set; }
        public Command LoadItemsCommand { get; private set; }

        /// <summary>
        /// Setting SearchName to empty already resets ListProducts to the full category list
        /// through its setter, and the last line assigns it once more.
        /// </summary>
        private void ExecuteLoadListProducts()
        {
            SearchName = string.Empty;
            SelectedListProduct = null;
            ListProducts = new System.Collections.ObjectModel.ObservableCollection<ListProductDto>(_cat.ListProducts);
        }

        internal void AddProductToSaleOrder()
        {
            // Only the first product of the selected list product is used, and nothing is added
            // when it has none; SelectedListProduct itself must be non-null.
            var product = SelectedListProduct.Products.FirstOrDefault();

            if (product != null)
            {
                var newSaleItem = new SaleOrderItemDto
                {
                    Id = 0,
                    ProductId = product.Id,
                    ListProductId = SelectedListProduct.Id,
                    CategoryId = _cat.Id,
                    CreatedOn = System.DateTime.Now,
                    Name = product.Name,
                    Quantity = 1,
                    UnitPrice = product.Price,
                    UnitPriceBeforeDiscount = product.Price,
                    SaleTaxRate = product.SaleTaxRate,
                    StandardCost = product.StandardCost,
                    PrinterName = product.PrinterName,
                    ServicePrinted = false,
                    IsGiftCard = product.IsGiftCard
                };

                // The item's values are computed before it joins the order and before
                // SubtotalBeforeTax is read for the displays below.
                newSaleItem.ComputeValues();
                App.SaleOrder.SaleOrderItems.Add(newSaleItem);

                // Recomputed as a sum over all items rather than incremented, so two items with
                // quantities 2 and 1 give 3.
                App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);

                // Add VFD Display
                if (App.UseEloPaypoint)
                {
                    // The "c" format renders the subtotal as currency in the current culture,
                    // followed by a plus sign; a null name is sent as an empty string.
                    eloPaypoint.ShowCustomerDisplay(newSaleItem.Name ?? "", $"{newSaleItem.SubtotalBeforeTax:c}+");
                }
                else if (App.UsePOSX)
                {
                    // The POSX path sends two outputs: a plain VFD line that carries the plus
                    // sign, and a typed "text" payload whose content omits it.
                    VFDService.Print(newSaleItem.Name, $"{newSaleItem.SubtotalBeforeTax:c}+");


                    VFDdata VFDdatadto = new VFDdata();
                    VFDdatadto.type = "text";
                    VFDdatadto.title = newSaleItem.Name ?? "";
                    VFDdatadto.content = $"{newSaleItem.SubtotalBeforeTax:c}";
                    VFDService.PrintViceLCD(VFDdatadto);
                }
                else
                {
                    // The fallback path sends NameNotes rather than Name, passes the raw amount
                    // unformatted, and uses the ShoppingCart enum name as the image URL.
                    HPCFDdata HDCFDdataDto = new HPCFDdata();
                    HDCFDdataDto.Name = newSaleItem.NameNotes;
                    HDCFDdataDto.Amount= newSaleItem.SubtotalBeforeTax;
                    HDCFDdataDto.ImageUrl = CFDEnum.ShoppingCart.ToString();
                    HPCFDService.PrintHPCDF(HDCFDdataDto);
                }


            }
        }


    }
}
