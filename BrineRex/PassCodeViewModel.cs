/*
 * Loads the device users for passcode entry on construction, preferring the last list stored in
 * the local SQLite database and asking the cloud service only when none is stored or it is an
 * empty JSON array. A non-empty cloud result is saved locally, then deserialized into UserList,
 * which falls back to one emergency user when empty; problems reach the view through
 * DisplayAppDisconnectedMessage.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BrineRex
{
	public class PassCodeViewModel : BaseViewModel
	{
		public PassCodeViewModel()
		{
			sqliteDatabase = new PrinozoDatabase();
			deviceInfo = DependencyService.Get<IDeviceInfo>();

			AppVersion = "Powered by PRINOZO® v" + deviceInfo.GetExecutingAssemblyVersion();
			// Not awaited, so the constructor returns before UserList is set.
			ExecuteLoadUsers();
		}

		public Action GoBackToParentPage;
		public Action<string> DisplayAppDisconnectedMessage;
		private IDeviceInfo deviceInfo;
		private PrinozoDatabase sqliteDatabase;

		private string appVersion;
		public string AppVersion
		{
			get { return appVersion; }
			set { SetProperty(ref appVersion, value); }
		}

		private string passCodeText;
		public string PassCodeText
		{
			get { return passCodeText; }
			set { SetProperty(ref passCodeText, value); }
		}

		public List<DeviceUserDto> UserList { get; set; }

		private async void ExecuteLoadUsers() //This does alter the UI
		{
			var SqliteDeviceUserList = new SqliteDeviceUserList();
			try
			{
				IsBusy = true;

				SqliteDeviceUserList = sqliteDatabase.GetAllDeviceUserLists().LastOrDefault();

				if (SqliteDeviceUserList == null || SqliteDeviceUserList.JsonStringProperty == "[]")
				{
					if (SqliteDeviceUserList == null)
						SqliteDeviceUserList = new SqliteDeviceUserList();

					var result = await new PrinozoCloudService().GetDeviceUsers();
					if (result != null && result.JsonStringProperty != "[]")
					{
						SqliteDeviceUserList.JsonStringProperty = result.JsonStringProperty;
						// Only a non-empty cloud list is stored, so a later load retries the
						// cloud.
						sqliteDatabase.SaveDeviceUserList(SqliteDeviceUserList);
					}
				}
				UserList = new JsonHelpers<List<DeviceUserDto>>().JsonDeserializer(SqliteDeviceUserList.JsonStringProperty);
				IsBusy = false;

				if (UserList == null || !UserList.Any())
				{
					DisplayAppDisconnectedMessage?.Invoke("No device user found or PRINOZO Store is unable to connect the internet. Please use emergency user passcode 0000");
					// Replaces a null or empty list after the message is shown.
					UserList = new List<DeviceUserDto> { new DeviceUserDto() { UserName = "EmergencyUser", PassCode = "0000" } };
				}
			}
			catch (Exception ex)
			{
				// Reset here because the reset after deserializing was skipped.
				IsBusy = false;
				DisplayAppDisconnectedMessage?.Invoke("Unexpected exception: " + ex.Message + ". ");
			}
		}
	}
}
