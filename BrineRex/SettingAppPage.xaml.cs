/*
 * Builds the app settings screen around a SettingAppViewModel that serves as the binding source
 * for every control. InitializeComponent loads the page's XAML resource when the resource loader
 * or the XAML file provider can supply it. Otherwise it builds a scrolling grid in code, with one
 * label and one control per setting, each bound to a view-model property by path. Unfocusing the
 * provider or table entry, or focusing the network printer switch, calls back into the view model.
 * A half-transparent "Please wait" layer bound to IsBusy is added on top of the grid.
 */
namespace BrineRex {
    using System;
    using System.Reflection;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;


    public partial class SettingAppPage : global::Xamarin.Forms.ContentPage {

        SettingAppViewModel vm;

        private Entry providerNameEntry;
        private Entry tableNameEntry;
        private Switch NetworkPrinterSwitch;
        private Switch LabelPrinterSwitch;
        private Switch InternalPrinterSwitch;
        private Entry receiptPrinterIpEntry;
        private Entry beginningCashEntry;
        private Switch WebOrderSwitch;
        private Switch UseCentralizedGiftCardSystemSwitch;
        private Entry CentralizedGiftCardSystemUserNameEntry;
        private Entry CentralizedGiftCardSystemPasswordEntry;
        private Switch StayOnCategoryWhenDoneSwitch;
        private Entry kitchenPrinterIpEntry;
        private Entry labelPrinterIpEntry;
        private Label messageLabel;

        public SettingAppPage() {
            vm = new SettingAppViewModel();
            // Each callback is filled in only when the view model left it null, so one it set
            // itself is kept. DoneLogin confirms the save and then pops this page.
            if (vm.DoneLogin == null) {
                vm.DoneLogin = async () => {
                    await DisplayAlert("Setting updated", "Click OK to go back to setting menu", "OK");
                    await Navigation.PopAsync();
                };
            }
            if (vm.DisplayMessage == null) {
                vm.DisplayMessage = (message) => {
                    DisplayAlert("Settings", message, "Continue");
                };
            }
            // BindingContext is set before InitializeComponent, so every binding created while the
            // view is built already has its source.
            BindingContext = vm;
            InitializeComponent();
        }

        // Leaving the preset provider or table entry looks the name up on the server (the
        // beginning-cash entry shares the handler; its value goes through the binding).
        private async void Preset_Provider_Completed(object sender, FocusEventArgs e) {
            // The sender is compared by reference with the fields, which the code-built view
            // assigns before it attaches the handler. The beginning-cash entry matches neither
            // field, so it does nothing here.
            if (sender == providerNameEntry) {
                await vm.VerifyProviderAsync();
            } else if (sender == tableNameEntry) {
                await vm.VerifyTableAsync();
            }
        }

        /// <summary>
        /// The printer search runs each time the switch gains focus, not when it is toggled.
        /// </summary>
        private async void NetworkPrinterSwitch_Focused(object sender, FocusEventArgs e) {
            await vm.SearchPrinter();
        }

        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(SettingAppPage));
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery _rlq = new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery();
            _rlq.AssemblyName = typeof(SettingAppPage).GetTypeInfo().Assembly.GetName();
            _rlq.ResourcePath = "Pages/SettingAppPage.xaml";
            _rlq.Instance = this;
            if (global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(_rlq)) {
                __InitComponentRuntime();
                return;
            }
            if ((global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null)) {
                if ((global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null)) {
                    __InitComponentRuntime();
                    return;
                }
            }

            Grid settingsGrid = new Grid();
            ScrollView scrollView = new ScrollView();
            StackLayout contentStack = new StackLayout();
            StackLayout busyLayout = new StackLayout();
            Label busyLabel = new Label();
            Grid rootGrid = new Grid();

            Entry providerNameEntry = new Entry();
            Entry tableNameEntry = new Entry();
            Switch NetworkPrinterSwitch = new Switch();
            Switch LabelPrinterSwitch = new Switch();
            Switch InternalPrinterSwitch = new Switch();
            Entry receiptPrinterIpEntry = new Entry();
            Entry beginningCashEntry = new Entry();
            Switch WebOrderSwitch = new Switch();
            Switch UseCentralizedGiftCardSystemSwitch = new Switch();
            Entry CentralizedGiftCardSystemUserNameEntry = new Entry();
            Entry CentralizedGiftCardSystemPasswordEntry = new Entry();
            Switch StayOnCategoryWhenDoneSwitch = new Switch();
            Entry kitchenPrinterIpEntry = new Entry();
            Entry labelPrinterIpEntry = new Entry();
            Label messageLabel = new Label();

            INameScope nameScope = NameScope.GetNameScope(this);
            if (nameScope == null) {
                nameScope = new NameScope();
            }
            NameScope.SetNameScope(this, nameScope);
            RegisterNamedElement(nameScope, "providerNameEntry", providerNameEntry);
            RegisterNamedElement(nameScope, "tableNameEntry", tableNameEntry);
            RegisterNamedElement(nameScope, "NetworkPrinterSwitch", NetworkPrinterSwitch);
            RegisterNamedElement(nameScope, "LabelPrinterSwitch", LabelPrinterSwitch);
            RegisterNamedElement(nameScope, "InternalPrinterSwitch", InternalPrinterSwitch);
            RegisterNamedElement(nameScope, "receiptPrinterIpEntry", receiptPrinterIpEntry);
            RegisterNamedElement(nameScope, "beginningCashEntry", beginningCashEntry);
            RegisterNamedElement(nameScope, "WebOrderSwitch", WebOrderSwitch);
            RegisterNamedElement(nameScope, "UseCentralizedGiftCardSystemSwitch", UseCentralizedGiftCardSystemSwitch);
            RegisterNamedElement(nameScope, "CentralizedGiftCardSystemUserNameEntry", CentralizedGiftCardSystemUserNameEntry);
            RegisterNamedElement(nameScope, "CentralizedGiftCardSystemPasswordEntry", CentralizedGiftCardSystemPasswordEntry);
            RegisterNamedElement(nameScope, "StayOnCategoryWhenDoneSwitch", StayOnCategoryWhenDoneSwitch);
            RegisterNamedElement(nameScope, "kitchenPrinterIpEntry", kitchenPrinterIpEntry);
            RegisterNamedElement(nameScope, "labelPrinterIpEntry", labelPrinterIpEntry);
            RegisterNamedElement(nameScope, "messageLabel", messageLabel);

            this.providerNameEntry = providerNameEntry;
            this.tableNameEntry = tableNameEntry;
            this.NetworkPrinterSwitch = NetworkPrinterSwitch;
            this.LabelPrinterSwitch = LabelPrinterSwitch;
            this.InternalPrinterSwitch = InternalPrinterSwitch;
            this.receiptPrinterIpEntry = receiptPrinterIpEntry;
            this.beginningCashEntry = beginningCashEntry;
            this.WebOrderSwitch = WebOrderSwitch;
            this.UseCentralizedGiftCardSystemSwitch = UseCentralizedGiftCardSystemSwitch;
            this.CentralizedGiftCardSystemUserNameEntry = CentralizedGiftCardSystemUserNameEntry;
            this.CentralizedGiftCardSystemPasswordEntry = CentralizedGiftCardSystemPasswordEntry;
            this.StayOnCategoryWhenDoneSwitch = StayOnCategoryWhenDoneSwitch;
            this.kitchenPrinterIpEntry = kitchenPrinterIpEntry;
            this.labelPrinterIpEntry = labelPrinterIpEntry;
            this.messageLabel = messageLabel;

            this.SetValue(Page.TitleProperty, "App Settings");
            this.SetBinding(Page.IconProperty, "Icon");
            this.SetBinding(Page.IsBusyProperty, "IsBusy");

            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
            for (int row = 1; row < 86; row++) {
                settingsGrid.RowDefinitions.Add(new RowDefinition { Height = row % 2 == 1 ? GridLength.Auto : new GridLength(1) });
            }
            settingsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(5) });
            settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
            settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
            settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            settingsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });

            AddSettingLabel(settingsGrid, 5, "App Function", null);
            AddSettingPicker(settingsGrid, 5, "AppFunctionList", "SelectedAppFunction");

            AddSettingLabel(settingsGrid, 7, "Business Type", null);
            AddSettingPicker(settingsGrid, 7, "BusinessTypeList", "SelectedBusinessType");

            AddSettingLabel(settingsGrid, 9, "Preset Provider", null);
            providerNameEntry.Unfocused += Preset_Provider_Completed;
            AddSettingEntry(settingsGrid, providerNameEntry, 9, Keyboard.Text, "Technician Name", "ProviderNameText");

            AddSettingLabel(settingsGrid, 11, "Preset Table", null);
            tableNameEntry.Unfocused += Preset_Provider_Completed;
            AddSettingEntry(settingsGrid, tableNameEntry, 11, Keyboard.Text, "Table Name", "TableNameText");

            AddSettingLabel(settingsGrid, 13, "Modifier required", null);
            AddSettingSwitch(settingsGrid, new Switch(), 13, "ModifierRequired");

            AddSettingLabel(settingsGrid, 15, "Technician required", null);
            AddSettingSwitch(settingsGrid, new Switch(), 15, "TechRequired");

            AddSettingLabel(settingsGrid, 17, "Realtime Technician Info", null);
            AddSettingSwitch(settingsGrid, new Switch(), 17, "RealtimeTechInfo");

            AddSettingLabel(settingsGrid, 19, "Non-Commission", null);
            AddSettingSwitch(settingsGrid, new Switch(), 19, "NonCommission");

            AddSettingLabel(settingsGrid, 21, "Display Tech's Sales", null);
            AddSettingSwitch(settingsGrid, new Switch(), 21, "DisplayTechSaleAmount");

            AddSettingLabel(settingsGrid, 23, "Table required", null);
            AddSettingSwitch(settingsGrid, new Switch(), 23, "SeatRequired");

            AddSettingLabel(settingsGrid, 25, "Use table mapping", null);
            AddSettingSwitch(settingsGrid, new Switch(), 25, "UseTableMapping");

            AddSettingLabel(settingsGrid, 27, "Customer required", null);
            AddSettingSwitch(settingsGrid, new Switch(), 27, "CustomerRequired");

            AddSettingLabel(settingsGrid, 29, null, "ShowAllProductsText");
            AddSettingSwitch(settingsGrid, new Switch(), 29, "ShowAllProducts");

            AddSettingLabel(settingsGrid, 31, null, "CashiersSeeAllText");
            AddSettingSwitch(settingsGrid, new Switch(), 31, "CashiersSeeAll");

            AddSettingLabel(settingsGrid, 33, "Report Menu", null);
            AddSettingSwitch(settingsGrid, new Switch(), 33, "ReportOn");

            AddSettingLabel(settingsGrid, 35, "Detailed Report", null);
            AddSettingSwitch(settingsGrid, new Switch(), 35, "ReportVeryDetailed");

            AddSettingLabel(settingsGrid, 37, "Use POS-X device", null);
            AddSettingSwitch(settingsGrid, new Switch(), 37, "UsePOSX");

            AddSettingLabel(settingsGrid, 39, "Use front camera", null);
            AddSettingSwitch(settingsGrid, new Switch(), 39, "UseFrontCamera");

            AddSettingLabel(settingsGrid, 41, "Use ELO pay point", null);
            AddSettingSwitch(settingsGrid, new Switch(), 41, "UseEloPaypoint");

            AddSettingLabel(settingsGrid, 43, "Use kitchen beeper", null);
            AddSettingSwitch(settingsGrid, new Switch(), 43, "UseKitchenBeeper");

            AddSettingLabel(settingsGrid, 45, "Print receipt on network printer", null);
            NetworkPrinterSwitch.Focused += NetworkPrinterSwitch_Focused;
            AddSettingSwitch(settingsGrid, NetworkPrinterSwitch, 45, "NetworkPrinterOn");

            AddSettingLabel(settingsGrid, 47, null, "LabelPrinterOnText");
            AddSettingSwitch(settingsGrid, LabelPrinterSwitch, 47, "LabelPrinterOn");

            AddSettingLabel(settingsGrid, 49, "Use handheld device printer", null);
            AddSettingSwitch(settingsGrid, InternalPrinterSwitch, 49, "InternalPrinterOn");

            AddSettingLabel(settingsGrid, 51, "Receipt printer IP address", null);
            AddSettingEntry(settingsGrid, receiptPrinterIpEntry, 51, Keyboard.Telephone, "xxx.xxx.xxx.xxx", "ReceiptPrinterIpText");

            AddSettingLabel(settingsGrid, 53, "Beginning Cash", null);
            beginningCashEntry.Unfocused += Preset_Provider_Completed;
            AddSettingEntry(settingsGrid, beginningCashEntry, 53, Keyboard.Numeric, "cash amount before sales", "BeginningCash");

            AddSettingLabel(settingsGrid, 55, "Web Order", null);
            AddSettingSwitch(settingsGrid, WebOrderSwitch, 55, "UseWebOrder");

            AddSettingLabel(settingsGrid, 57, "Centralized GC System", null);
            AddSettingSwitch(settingsGrid, UseCentralizedGiftCardSystemSwitch, 57, "CentralizedGiftCardSystem");

            AddSettingLabel(settingsGrid, 59, "Centralized GC Username", null);
            AddSettingEntry(settingsGrid, CentralizedGiftCardSystemUserNameEntry, 59, Keyboard.Default, "user name", "CentralizedGiftCardSystemUserName");

            AddSettingLabel(settingsGrid, 61, "Centralized GC Password", null);
            CentralizedGiftCardSystemPasswordEntry.IsPassword = true;
            AddSettingEntry(settingsGrid, CentralizedGiftCardSystemPasswordEntry, 61, Keyboard.Default, "password", "CentralizedGiftCardSystemPassword");

            AddSettingLabel(settingsGrid, 63, "Stay In Category When Done", null);
            AddSettingSwitch(settingsGrid, StayOnCategoryWhenDoneSwitch, 63, "StayInCategoryWhenDone");

            AddSettingLabel(settingsGrid, 65, "Default kitchen printer IP address", null);
            AddSettingEntry(settingsGrid, kitchenPrinterIpEntry, 65, Keyboard.Telephone, "xxx.xxx.xxx.xxx", "KitchenPrinterIpText");

            AddSettingLabel(settingsGrid, 67, "Default label printer IP address", null);
            AddSettingEntry(settingsGrid, labelPrinterIpEntry, 67, Keyboard.Telephone, "xxx.xxx.xxx.xxx", "LabelPrinterIpText");

            Button saveButton = new Button();
            saveButton.SetValue(Grid.RowProperty, 69);
            saveButton.SetValue(Grid.ColumnProperty, 2);
            saveButton.BackgroundColor = Color.SkyBlue;
            saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
            saveButton.HeightRequest = 50d;
            saveButton.Text = "Save";
            settingsGrid.Children.Add(saveButton);

            messageLabel.SetValue(Grid.RowProperty, 71);
            messageLabel.SetValue(Grid.ColumnProperty, 1);
            messageLabel.SetValue(Grid.ColumnSpanProperty, 2);
            settingsGrid.Children.Add(messageLabel);

            scrollView.Content = settingsGrid;
            contentStack.Children.Add(scrollView);
            rootGrid.Children.Add(contentStack);

            busyLayout.Padding = new Thickness(12d);
            busyLayout.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.5d, 0.5d, -1d, -1d));
            busyLayout.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.PositionProportional);
            busyLayout.BackgroundColor = new Color(0d, 0d, 0d, 0.501960813999176);
            busyLayout.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            busyLabel.HorizontalOptions = LayoutOptions.Center;
            busyLabel.Text = "Please wait...";
            busyLabel.TextColor = Color.White;
            busyLayout.Children.Add(busyLabel);
            rootGrid.Children.Add(busyLayout);

            this.SetValue(ContentPage.ContentProperty, rootGrid);
        }

        /// <summary>
        /// StyleId takes the registered name only when it has none, so a StyleId set earlier is
        /// kept.
        /// </summary>
        private static void RegisterNamedElement(INameScope nameScope, string name, Element element) {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null) {
                element.StyleId = name;
            }
        }

        private static Label AddSettingLabel(Grid grid, int row, string text, string textBindingPath) {
            Label label = new Label();
            label.SetValue(Grid.RowProperty, row);
            label.SetValue(Grid.ColumnProperty, 1);
            label.FontSize = Device.GetNamedSize(NamedSize.Default, label);
            label.HorizontalOptions = LayoutOptions.StartAndExpand;
            // When a binding path is given, it wins and the fixed text is ignored.
            if (textBindingPath != null) {
                label.SetBinding(Label.TextProperty, textBindingPath);
            } else {
                label.Text = text;
            }
            label.VerticalOptions = LayoutOptions.CenterAndExpand;
            grid.Children.Add(label);
            return label;
        }

        private static Picker AddSettingPicker(Grid grid, int row, string itemsSourcePath, string selectedItemPath) {
            Picker picker = new Picker();
            picker.SetValue(Grid.RowProperty, row);
            picker.SetValue(Grid.ColumnProperty, 2);
            picker.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Each item is shown by its Name property.
            picker.ItemDisplayBinding = new Binding("Name");
            picker.SetBinding(Picker.ItemsSourceProperty, itemsSourcePath);
            picker.SetBinding(Picker.SelectedItemProperty, selectedItemPath);
            grid.Children.Add(picker);
            return picker;
        }

        /// <summary>
        /// The caller supplies the switch, so named switches keep their field reference while
        /// unnamed settings pass a new Switch().
        /// </summary>
        private static void AddSettingSwitch(Grid grid, Switch toggle, int row, string isToggledPath) {
            toggle.SetValue(Grid.RowProperty, row);
            toggle.SetValue(Grid.ColumnProperty, 2);
            toggle.HorizontalOptions = LayoutOptions.StartAndExpand;
            toggle.SetBinding(Switch.IsToggledProperty, isToggledPath);
            toggle.VerticalOptions = LayoutOptions.CenterAndExpand;
            grid.Children.Add(toggle);
        }

        /// <summary>
        /// All entries go in column 2, the 4-star value column, beside labels in the 5-star column
        /// 1.
        /// </summary>
        private static void AddSettingEntry(Grid grid, Entry entry, int row, Keyboard keyboard, string placeholder, string textPath) {
            entry.SetValue(Grid.RowProperty, row);
            entry.SetValue(Grid.ColumnProperty, 2);
            entry.HorizontalOptions = LayoutOptions.FillAndExpand;
            entry.Keyboard = keyboard;
            entry.Placeholder = placeholder;
            entry.SetBinding(Entry.TextProperty, textPath);
            grid.Children.Add(entry);
        }
    }
}
