/*
 * Builds the pass-code screen's state: the constructor reads the app version from the platform
 * device service and loads the last stored provider list from the SQLite store into ProviderList.
 * Load failures are reported through the DisplayAppDisconnectedMessage callback instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using BrineRex.Models;
using Xamarin.Forms;


namespace BrineRex
{
    internal class ProviderReportPassCodeViewModel : BaseViewModel
    {
        #region FIELDS

        /// <summary>
        /// Callbacks assigned by the owning page. Each may be null and is invoked only if set.
        /// </summary>
        public Action GoBackToParentPage;
        public Action<string> DisplayAppDisconnectedMessage;

        private IDeviceInfo deviceInfo;

        private string appVersion;
        private string passCodeText;
        

        #endregion FIELDS

        #region CONSTRUCTOR

        public ProviderReportPassCodeViewModel()
        {
            deviceInfo = DependencyService.Get<IDeviceInfo>();
            // The version text combines a fixed label with the executing assembly's version.
            AppVersion = "Powered by PRINOZO® v" + deviceInfo.GetExecutingAssemblyVersion();
            ExecuteLoadUsers();

        }

        #endregion CONSTRUCTOR

        #region PUBLIC PROPERTIES

        public string AppVersion
        {
            get => appVersion;
            set => SetProperty(ref appVersion, value);
        }
       
        public string PassCodeText
        {
            get => passCodeText;
            set => SetProperty(ref passCodeText, value);
        }
        /// <summary>
        /// Stays null when no stored list exists or the stored JSON is an empty array.
        /// </summary>
        public List<ProviderDto> ProviderList { get; set; }
      

        #endregion PUBLIC PROPERTIES

        #region PRIVATE METHODS

        private void ExecuteLoadUsers()
        {
            SqliteProviderList sqliteProviderList = new SqliteProviderList();
            try
            {
                // Only the last row returned is used. LastOrDefault yields null when there are no
                // rows.
                sqliteProviderList = SqliteHelpers.sqliteDatabase.GetAllProviderLists().LastOrDefault();
                // Skipping "[]" avoids deserializing an empty array, so ProviderList keeps its
                // previous value.
                if ((sqliteProviderList != null) && (sqliteProviderList.JsonStringProperty != "[]"))
                {
                    var jsonDeserializedClosedOrder =
                        new JsonHelpers<List<ProviderDto>>().JsonDeserializer(sqliteProviderList.JsonStringProperty);
                    ProviderList = jsonDeserializedClosedOrder;
                }

            }
            catch (Exception ex)
            {
                // Clears the busy flag so the view does not stay in a loading state after a
                // failure.
                IsBusy = false;
                DisplayAppDisconnectedMessage?.Invoke("Unexpected exception: " + ex.Message + ". ");
            }

        }

        #endregion PRIVATE METHODS
    }
}
