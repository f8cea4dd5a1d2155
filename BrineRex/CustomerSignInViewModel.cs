/*
 * Runs a customer check-in screen. Typing a ten-digit phone number looks the customer up and
 * either fills or clears the name fields. The sign-in command posts a check-in record, and on
 * success prints a ticket through either the intent printer or the payment terminal, resets the
 * form, shows a notification and reloads the check-in list. Every input setter re-evaluates
 * whether sign-in is allowed, so the commands must exist before any property is assigned. IsBusy
 * is shared by lookup, posting and list loading, and list loading returns at once while it is set.
 */
using Autofac;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Payment;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrineRex
{
	public class CustomerSignInViewModel : BaseViewModel
	{
		IPrintService printSrv;
		internal readonly IDeviceInfo deviceInfo;
		IOpenAppService openApp;
		/// <summary>
		/// Assigned from outside and called for every user-facing message from sign-in and list
		/// loading.
		/// </summary>
		public Action<string> DisplayNotification;

		/// <summary>
		/// Resolved from the Autofac container rather than DependencyService, and used here only to
		/// print on the payment terminal.
		/// </summary>
		ICardPayment paymentService;

		string phone;
		string firstName;
		string lastName;
		string emailAddress;
		string customerFullName;
		bool isNameRequired;
		bool isCovid19Consent;
		bool isAppointment;
		int peopleNumber;
		string request;
		int rewardPoints;

		bool isWideScreen;
		int leftColumnWidth;
		int rightColumnWidth;

		ObservableCollection<SignInDto> checkInList;

		Command loadItemsCommand;

		public CustomerSignInViewModel()
		{
			paymentService = App.IoCContainer.Resolve<ICardPayment>();
			printSrv = DependencyService.Get<IPrintService>();
			deviceInfo = DependencyService.Get<IDeviceInfo>();
			openApp = DependencyService.Get<IOpenAppService>();

			Title = "CUSTOMER CHECK-IN";

			// Both commands are created before ResetSignInForm runs, because the property setters
			// it calls invoke SignInCommand.ChangeCanExecute.
			SignInCommand = new Command(OnSignIn, CanSignIn);
			FillCustomerInfoCommand = new Command<string>(OnFillCustomerInfo);

			ResetSignInForm();

			// Integer arithmetic on wide screens, e.g. width 1024: right = (1024/5)*3 = 204*3 =
			// 612, left = 1024-612-10 = 402, leaving a 10-unit gap. Narrow screens give the whole
			// width to the right column.
			if (App.ScreenWidth >= 768)
			{
				IsWideScreen = true;
				RightColumnWidth = (App.ScreenWidth / 5) * 3;
				LeftColumnWidth = App.ScreenWidth - RightColumnWidth - 10;
			}
			else
			{
				IsWideScreen = false;
				LeftColumnWidth = 0;
				RightColumnWidth = App.ScreenWidth;
			}

			// Call LCD to display 
			VFDdata data = new VFDdata { type = "qr",
				title = "** PRINOZO® System **", 
				content = $"{App.BusinessName}\n{DateTime.Today:MM/dd/yyyy}",				
			};		
			// The customer-facing display gets a QR-type payload holding the business name and
			// today's date, then a two-line check-in prompt.
			VFDService.PrintViceLCD(data);

			VFDService.Print("* PRINOZO SYSTEM *", "Please check-in");
		}

		bool CanSignIn(object arg)
		{
			// Only parentheses, spaces and dashes are stripped before the length test, so "(555)
			// 123-4567" becomes "5551234567" and passes, while any other separator makes the
			// length differ from 10.
			return Phone.Replace("(", "").Replace(")", "").Replace(" ", "").Replace("-", "").Length == 10 &&
				!string.IsNullOrWhiteSpace(FirstName) && !string.IsNullOrWhiteSpace(LastName) &&
				IsCovid19Consent && PeopleNumber > 0;
		}

		/// <summary>
		/// Customer lookup by digits-only phone. A customer counts as found only when the response
		/// has a non-blank FullName. Otherwise the names are cleared, IsNameRequired is raised and
		/// a toast asks for details.
		/// </summary>
		public async void OnFillCustomerInfo(string phone)
		{
			PrinozoApi<CustomerDto> api = new PrinozoApi<CustomerDto>();
			IsBusy = true;
			var customer = await api.GetAsync($"customers/{phone}");
			if (customer != null && !string.IsNullOrWhiteSpace(customer.FullName)) // Verify customer exists
			{
				FirstName = customer.FirstName.Trim();
				LastName = customer.LastName.Trim();
				CustomerFullName = FirstName + " " + LastName;
				IsNameRequired = false;
				// Reward points are cast to int, which drops any fraction.
				RewardPoints = (int)customer.RewardPoints;
			}
			else
			{
				FirstName = string.Empty;
				LastName = string.Empty;
				CustomerFullName = string.Empty;
				IsNameRequired = true;
				RewardPoints = 0;
				deviceInfo.ShortToast("Please fill out your infomation");
			}
			IsBusy = false;
		}

		public string Phone
		{
			get { return phone; }
			set
			{
				SetProperty(ref phone, value);

				// Clearing the phone, as ResetSignInForm does, also clears both names.
				if (value.Length == 0)
				{
					FirstName = string.Empty;
					LastName = string.Empty;
				}

				string digit = string.Empty;
				if (value != null)
				{
					digit = StringHelpers.GetDigitOnly(value);
				}

				// The lookup runs only at exactly ten digits. Being async void, it finishes after
				// the setter has returned, so the name fields update later.
				if (digit.Length == 10)
				{
					OnFillCustomerInfo(digit);
				}

				SignInCommand.ChangeCanExecute();
			}
		}

		public string FirstName
		{
			get { return firstName; }
			set
			{
				SetProperty(ref firstName, value);
				SignInCommand.ChangeCanExecute();
			}
		}

		public string LastName
		{
			get { return lastName; }
			set
			{
				SetProperty(ref lastName, value);
				SignInCommand.ChangeCanExecute();
			}
		}

		public string EmailAddress
		{
			get { return emailAddress; }
			set
			{
				SetProperty(ref emailAddress, value);
				SignInCommand.ChangeCanExecute();
			}
		}

		public string CustomerFullName
		{
			get { return customerFullName; }
			set { SetProperty(ref customerFullName, value); }
		}

		public bool IsNameRequired
		{
			get { return isNameRequired; }
			set { SetProperty(ref isNameRequired, value); }
		}

		public bool IsCovid19Consent
		{
			get { return isCovid19Consent; }
			set
			{
				SetProperty(ref isCovid19Consent, value);
				SignInCommand.ChangeCanExecute();
			}
		}

		public bool IsAppointment
		{
			get { return isAppointment; }
			set { SetProperty(ref isAppointment, value); }
		}

		public int PeopleNumber
		{
			get { return peopleNumber; }
			set
			{
				SetProperty(ref peopleNumber, value);
				SignInCommand.ChangeCanExecute();
			}
		}

		public string Request
		{
			get { return request; }
			set
			{
				SetProperty(ref request, value);
				SignInCommand.ChangeCanExecute();
			}
		}

		public int RewardPoints
		{
			get { return rewardPoints; }
			set
			{
				SetProperty(ref rewardPoints, value);
			}
		}

		public Command SignInCommand { get; private set; }
		public Command<string> FillCustomerInfoCommand { get; private set; }

		
		public bool IsWideScreen
		{
			get { return isWideScreen; }
			set { SetProperty(ref isWideScreen, value); }
		}

		public int LeftColumnWidth
		{
			get { return leftColumnWidth; }
			set { SetProperty(ref leftColumnWidth, value); }
		}

		public int RightColumnWidth
		{
			get { return rightColumnWidth; }
			set { SetProperty(ref rightColumnWidth, value); }
		}

		public ObservableCollection<SignInDto> CheckInList
		{
			get { return checkInList; }
			set { SetProperty(ref checkInList, value); }
		}

		public Command LoadItemsCommand
		{
			get
			{
				// Created on first access and reused afterwards.
				return loadItemsCommand ??
					(loadItemsCommand = new Command(async () => { await ExecuteLoadSignInList(); }));
			}
		}

		async Task ExecuteLoadSignInList()
		{
			// Returns without loading while any other operation holds IsBusy.
			if (IsBusy) { return; }

			IsBusy = true;

			try
			{
				// Get sign in list
				var api = new PrinozoApi<List<SignInDto>>();
				var data = await api.GetAsync($"signins?withServing=false");
				if (data != null)
				{
					// The collection is replaced rather than edited, sorted by Status in
					// descending order.
					CheckInList = new ObservableCollection<SignInDto>(data.OrderByDescending(x => x.Status).ToList());
				}
			}
			catch
			{
				DisplayNotification("Unable to load check-in list");
			}

			IsBusy = false;
		}

		void ResetSignInForm()
		{
			Phone = string.Empty;
			FirstName = string.Empty;
			LastName = string.Empty;
			EmailAddress = string.Empty;
			RewardPoints = 0;
			// Defaulting to one person keeps CanSignIn's PeopleNumber > 0 check satisfied on a
			// fresh form.
			PeopleNumber = 1;
			Request = string.Empty;
			IsNameRequired = false;
			IsCovid19Consent = false;
		}

		async void OnSignIn(object obj)
		{
			// Create sign in object
			SignInDto signIn = new SignInDto();
			signIn.Phone = StringHelpers.GetDigitOnly(Phone);
			signIn.FirstName = FirstName.Trim();
			signIn.LastName = LastName.Trim();
			signIn.EmailAddress = EmailAddress.Trim();
			signIn.IsAppointment = IsAppointment;
			// The party size is folded into the request text, e.g. "Haircut" and 2 become "Haircut
			// for 2".
			signIn.Request = $"{Request} for {PeopleNumber}";
			signIn.SignInTime = DateTime.Now;

			PrinozoApi<SignInDto> api = new PrinozoApi<SignInDto>();
			IsBusy = true;
			var resultString = string.Empty;

			// The outcome is chosen by lowercase substring matches on the raw response: "success",
			// then "already signed in", and anything else is reported as a network problem.
			resultString = await api.PostAsync($"signins?initialRewardPoints=0", signIn);

			IsBusy = false;

			// Invoke Display Notification
			if (resultString.ToLower().Contains("success"))
			{
				IsBusy = true;
				// Printing happens before ResetSignInForm because both print methods read
				// FirstName, LastName, Request and PeopleNumber, which the reset blanks.
				if (App.UseInternalPrinter)
				{
					IntentPrint(resultString);
				}
				else
				{
					TerminalPrint(resultString);
				}
				ResetSignInForm();
				// IsBusy is cleared before LoadItemsCommand runs, since ExecuteLoadSignInList
				// returns immediately while it is set.
				IsBusy = false;

				string rewardMessage = string.Empty;
				DisplayNotification($"Success! {rewardMessage}{Environment.NewLine}" +
					$"Please take a seat, we will be with you shortly.");				

				LoadItemsCommand.Execute(null);
			}
			else if (resultString.ToLower().Contains("already signed in"))
			{
				DisplayNotification($"You have already checked in.{Environment.NewLine}Thank you for your patient.");
			}
			else
			{
				DisplayNotification($"Network disconnected.{Environment.NewLine}Please try again or inform our staff about this inconvenience.");
			}

			// Runs after every outcome, including failures.
			CustomerFullName = string.Empty;
		}

		private void TerminalPrint(string resultString)
		{
			// Printing is skipped when no terminal address or a non-positive port is configured.
			// Any exception while printing is swallowed, so sign-in still completes.
			if (!string.IsNullOrWhiteSpace(App.TerminalIpAddress) && App.TerminalPort > 0)
			{
				try
				{
					// Print
					PrintTextRequest printTextRequest = new PrintTextRequest(); // Print receipt
					printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = " * * *  CHECK - IN  * * *" });
					// The check-in number is the response text with double quotes turned into
					// spaces and its first eight characters dropped.
					printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "CHECKIN #: " + (resultString.Replace("\"", " ").Substring(8)) });
					printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = $"TIME: {DateTime.Now}" });
					printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Name: " + FirstName + " " + LastName });
					printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = $"Request: {Request} for {PeopleNumber}" });
					printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Thank you for checking in." });
					printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "We will be with you shortly." });
					printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "Thank you for checking in." });
					printTextRequest.PrintData.PrintLines.Add(new PrintLine { content = "\n\n\n" });
					paymentService.PrintText(printTextRequest);

					// On this terminal type, control is sent back to this app once the print
					// request has been issued.
					if (App.TerminalType.Equals(PaymentTerminalType.Pax_AR_Series))
					{
						openApp.ReturnToPRINOZOFromPaymentApp();
					}
				}
				catch { }
			}
		}

		private void IntentPrint(string resultString)
		{
			// Each ticket line is serialized to its own JSON string, and the print service
			// receives the list of strings. Centered lines carry the alignment enum's name as
			// text.
			var js = new JsonHelpers<PrintLine>();
			List<string> list = new List<string>();
			list.Add(js.JsonSerializer(new PrintLine { align = IntentPrintAlignment.center.ToString(), content = "CHECK IN" }));
			list.Add(js.JsonSerializer(new PrintLine { content = "CHECKIN #: " + (resultString.Replace("\"", " ").Substring(8)) }));
			list.Add(js.JsonSerializer(new PrintLine { content = $"TIME: {DateTime.Now}" }));
			list.Add(js.JsonSerializer(new PrintLine { content = "Name: " + FirstName + " " + LastName }));
			list.Add(js.JsonSerializer(new PrintLine { content = $"Request: {Request} for {PeopleNumber}" }));
			list.Add(js.JsonSerializer(new PrintLine { content = " " }));
			list.Add(js.JsonSerializer(new PrintLine { align = IntentPrintAlignment.center.ToString(), content = "Thank you for checking in." }));
			list.Add(js.JsonSerializer(new PrintLine { align = IntentPrintAlignment.center.ToString(), content = "We will be with you shortly." }));
			list.Add(js.JsonSerializer(new PrintLine { content = " " }));
			// The final line repeats the check-in number, derived as in the text line above, as a
			// barcode.
			list.Add(js.JsonSerializer(new PrintLine { content = (resultString.Replace("\"", " ").Substring(8)) ?? "", contentType = IntentPrintContentType.barcode.ToString() }));

			printSrv.PrintIntent(list);
		}
	}
}
