/*
 * Backs a product screen for one product list. Loading copies that list's products into a buffer,
 * then fills an ordered display collection from it. Typing a name or SKU filters the buffer into
 * that collection, and selecting a product fires a navigation callback. AddProductToSaleOrder then
 * turns the selected product into a one-unit line on the app-wide sale order and shows it on a
 * customer display. The view must assign NavigateToNextStep and DisplayNotification before
 * selection, search or load can invoke them.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BrineRex
{
    public class ProductViewModel : CartBaseViewModel
    {
        /// <summary>
        /// Invoked by the SelectedProduct setter whenever a non-null product is set.
        /// </summary>
        internal Action NavigateToNextStep;
        /// <summary>
        /// Receives error text from the search setters and from ExecuteLoadProducts.
        /// </summary>
        internal Action<string> DisplayNotification;

        IDeviceInfo deviceInfo;
        public IEloPaypointService eloPaypoint;
        public IFileOperation fileService;
        public List<ModifierDto> _modifierList;
        /// <summary>
        /// Source of the products loaded by ExecuteLoadProducts, and of the fallback image for
        /// products that have none.
        /// </summary>
        public ListProductDto _lp;

        /// <summary>
        /// Unfiltered products for this list; the search setters filter this buffer, never
        /// Products.
        /// </summary>
        List<ProductDto> prodBuffer;

        public int FlowListViewColumnCount { get; set; }

        public int ScrollViewHeight { get; set; }

        public List<ProductDto> ProdBuffer
        {
            get { return prodBuffer; }
            set { SetProperty(ref prodBuffer, value); }
        }

        public ProductViewModel(ListProductDto lp, List<ModifierDto> m)
        {
            // Services are resolved once here. fileService and eloPaypoint are used later by
            // loading and by AddProductToSaleOrder.
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            eloPaypoint = DependencyService.Get<IEloPaypointService>();
            fileService = DependencyService.Get<IFileOperation>();

            LoadItemsCommand = new Command(ExecuteLoadProducts);
            // Both collections start empty, so a search before the first load finds no buffered
            // items and changes nothing.
            Products = new System.Collections.ObjectModel.ObservableCollection<ProductDto>();
            ProdBuffer = new List<ProductDto>();

            _lp = lp;
            _modifierList = m;

            Title = lp.Name;
            // Width picks the layout: up to 720 gives one column with the cart icon shown,
            // 721–1200 gives three, and wider gives four. For example, a width of 1080 yields
            // three columns and a hidden cart icon.
            if (App.ScreenWidth <= 720)
            {
                FlowListViewColumnCount = 1;
                IsCartIconVisible = true;
            }
            else
            {
                if (App.ScreenWidth > 720 && App.ScreenWidth <= 1200)
                {
                    FlowListViewColumnCount = 3;
                }
                else
                {
                    FlowListViewColumnCount = 4;
                }
                IsCartIconVisible = false;
            }

            ScrollViewHeight = App.ScreenHeight;
        }

        /// <summary>
        /// Returns new ModifierDto objects carrying only Note and Price from the category's
        /// modifiers; other fields keep their defaults.
        /// </summary>
        List<ModifierDto> GetCatModifiers(CategoryDto cat)
        {
            List<ModifierDto> modDto = new List<ModifierDto>();
            foreach (ModifierDto m in cat.Modifiers)
            {
                modDto.Add(new ModifierDto { Note = m.Note, Price = m.Price });
            }
            return modDto;
        }

        System.Collections.ObjectModel.ObservableCollection<ProductDto> products;
        public System.Collections.ObjectModel.ObservableCollection<ProductDto> Products
        {
            get { return products; }
            // Raising the change here matters because the search setters replace the whole
            // collection rather than editing it.
            set { products = value; OnPropertyChanged("Products"); }
        }

        ProductDto selectedProduct;
        public ProductDto SelectedProduct
        {
            get
            {
                return selectedProduct;
            }
            set
            {
                selectedProduct = value;
                OnPropertyChanged("SelectedProduct");

                // Setting null, for example to clear a selection, updates bindings without
                // navigating.
                if (selectedProduct != null)
                {
                    NavigateToNextStep.Invoke();
                }
            }
        }

        bool isCartIconVisible;
        public bool IsCartIconVisible
        {
            get { return isCartIconVisible; }
            set { SetProperty(ref isCartIconVisible, value); }
        }

        string searchName;
        public string SearchName
        {
            get { return searchName; }
            set
            {
                searchName = value;
                OnPropertyChanged("SearchName");
                // Filtering starts only at two or more characters. Shorter text, including the
                // empty string set during loading, leaves Products as it is.
                if (value.Length > 1)
                {
                    // Drops the last five characters of App.ServerURL to form the base for image
                    // addresses.
                    var imageBaseUrl = App.ServerURL.Substring(0, App.ServerURL.Length - 5);

                    if (ProdBuffer.Any())
                    {
                        try
                        {
                            // Case-insensitive substring match on Name. A buffered product with a
                            // null Name throws, and the catch below reports it.
                            var filtered = ProdBuffer.Where(x => x.Name.ToLower().Contains(searchName.ToLower())).ToList();
                            // Rewrites ImageUri on the buffered objects themselves. The "/images"
                            // check stops a second search from prefixing the same item again.
                            foreach (var i in filtered)
                                if (i.ImageUri != null && !i.ImageUri.ToLower().Contains("/images"))
                                    i.ImageUri = imageBaseUrl + "/images/" + i.ImageUri;

                            Products = new System.Collections.ObjectModel.ObservableCollection<ProductDto>(filtered);

                        }
                        catch (Exception ex)
                        {
                            DisplayNotification.Invoke(ex.Message);
                        }
                    }
                }
            }
        }
        string searchSKU;
        public string SearchSKU
        {
            get { return searchSKU; }
            set
            {
                searchSKU = value;
                OnPropertyChanged("SearchSKU");
                if (value.Length > 1)
                {

                    var imageBaseUrl = App.ServerURL.Substring(0, App.ServerURL.Length - 5);

                    if (ProdBuffer.Any())
                    {
                        try
                        {
                            // Unlike the name search, this is a case-insensitive prefix match:
                            // "AB" matches SKU "ab-12" but not "x-ab".
                            var filtered = ProdBuffer.Where(x => x.SKU.ToUpper().StartsWith(SearchSKU?.ToUpper())).ToList();
                            foreach (var i in filtered)
                                if (i.ImageUri != null && !i.ImageUri.ToLower().Contains("/images"))
                                    i.ImageUri = imageBaseUrl + "/images/" + i.ImageUri;
                            Products = new System.Collections.ObjectModel.ObservableCollection<ProductDto>(filtered);
                        }
                        catch (Exception ex)
                        {
                            DisplayNotification.Invoke(ex.Message);
                        }
                    }
                }
            }
        }


        public Command LoadItemsCommand { get; private set; }
        private void ExecuteLoadProducts()
        {
            IsBusy = true;
            // Clearing both searches first is safe, since empty text is below the two-character
            // threshold and triggers no filtering.
            SearchName = string.Empty;
            SearchSKU = string.Empty;
            ProdBuffer = new List<ProductDto>();
            try
            {
                // When ShowAllProducts is off, only products flagged ShowOnApp are buffered.
                if (App.ShowAllProducts)
                {
                    foreach (var d in _lp.Products)
                    {
                        ProdBuffer.Add(d);
                    }
                }
                else
                {
                    foreach (var d in _lp.Products)
                    {
                        if (d.ShowOnApp)
                            ProdBuffer.Add(d);
                    }
                }

                IsBusy = false;
                // With nothing buffered, Products keeps whatever it held before.
                if (ProdBuffer.Count > 0)
                {
                    Products.Clear();
                    string imgFolder = fileService.GetImageFolder();
                    var imageBaseUrl = App.ServerURL.Substring(0, App.ServerURL.Length - 5);
                    // Displayed items are new copies in DisplayOrder order, with Name upper-cased.
                    // Later name searches therefore show the buffered originals, not these copies.
                    foreach (var i in ProdBuffer.OrderBy(x => x.DisplayOrder))
                    {
                        // A product with a null or empty ImageUri takes the list's ImageUri
                        // instead.
                        Products.Add(new ProductDto
                        {
                            Id = i.Id,
                            DisplayOrder = i.DisplayOrder,
                            ShowOnApp = i.ShowOnApp,
                            IsGiftCard = i.IsGiftCard,
                            ShowImage = i.ShowImage,
                            SKU = i.SKU,
                            StandardCost = i.StandardCost,
                            Name = i.Name?.ToUpper(),
                            Details = i.Details,
                            Duration = i.Duration,
                            Price = i.Price,
                            NonInventory = i.NonInventory,
                            QOH = i.QOH,
                            SaleTaxRate = i.SaleTaxRate,
                            ImageUri = string.IsNullOrEmpty(i.ImageUri) ? _lp.ImageUri : i.ImageUri,
                            PrinterName = i.PrinterName,
                        });
                    }
                }
            }
            catch (Exception e)
            {
                IsBusy = false;
                DisplayNotification.Invoke("Unable to load product items" + Environment.NewLine + e.Message);
            }

        }

        /// <summary>
        /// Does nothing when no product is selected.
        /// </summary>
        internal void AddProductToSaleOrder()
        {
            var prod = SelectedProduct;
            if (prod != null)
            {
                // Each call adds a separate line of quantity 1 at list price; selecting the same
                // product twice yields two lines.
                var li = new SaleOrderItemDto
                {
                    Id = 0,
                    ProductId = prod.Id,
                    CreatedOn = DateTime.Now,
                    Name = prod.Name,
                    Quantity = 1M,
                    UnitPriceBeforeDiscount = prod.Price,
                    UnitPrice = prod.Price,
                    SaleTaxRate = prod.SaleTaxRate,
                    StandardCost = prod.StandardCost,
                    PrinterName = prod.PrinterName,
                    ServicePrinted = false,
                    IsGiftCard = prod.IsGiftCard,
                };
                // Called before the line is added and before its SubtotalBeforeTax is shown on a
                // display.
                li.ComputeValues();
                App.SaleOrder.SaleOrderItems.Add(li);
                // Recomputed over all lines rather than incremented. For example, existing
                // quantities 1 and 2 plus this new line give 4.
                App.SaleItemQuantity = App.SaleOrder.SaleOrderItems.Sum(x => x.Quantity);
                // Exactly one display is used: Elo first, then POSX, and otherwise the HPCFD
                // service. The amount is currency-formatted, with a trailing "+" on the Elo and
                // POSX line displays.
                if (App.UseEloPaypoint)
                    eloPaypoint.ShowCustomerDisplay(li.Name ?? "", string.Format("{0:c}+", li.SubtotalBeforeTax));
                else if (App.UsePOSX)
                {
                    // POSX writes the same line twice: once as plain text with "+", and once as a
                    // titled LCD record without it.
                    VFDService.Print(li.Name, string.Format("{0:c}+", li.SubtotalBeforeTax));
                    VFDdata vfd = new VFDdata();
                    vfd.type = "text";
                    vfd.title = li.Name ?? "";
                    vfd.content = string.Format("{0:c}", li.SubtotalBeforeTax);
                    VFDService.PrintViceLCD(vfd);
                }
                else
                {
                    // This display gets NameNotes rather than Name, plus the shopping-cart image
                    // key.
                    HPCFDService.PrintHPCDF(new HPCFDdata() { Name = li.NameNotes, Amount = li.SubtotalBeforeTax, ImageUrl = CFDEnum.ShoppingCart.ToString() });
                }
            }
        }
    }
}
