using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using BrineRex.Helpers;

namespace BrineRex.Models
{
    /// <summary>
    /// Pulls store data from the cloud service as JSON records and pushes sale orders and payments
    /// back, holding one API client per endpoint type.
    /// </summary>
    public class PrinozoCloudService
    {
        /// <summary>
        /// Shared by every post method and overwritten on each call, so a post that skips its
        /// request because its input is null returns the previous call's result.
        /// </summary>
        public string ResultString { get; set; } = string.Empty;

        /// <summary>
        /// gabs setting api collection
        /// </summary>
        private readonly PrinozoApi<List<GabsSetting>> storeSettingApi;

        /// <summary>
        /// category api collection
        /// </summary>
        private readonly PrinozoApi<List<CategoryDto>> categoryApi;

        /// <summary>
        /// table api collection
        /// </summary>
        private readonly PrinozoApi<List<TableDto>> tableApi;

        /// <summary>
        /// device user api response collection
        /// </summary>
        private readonly PrinozoApi<List<DeviceUserDto>> deviceUserApi;

        /// <summary>
        /// provider api response collection
        /// </summary>
        private readonly PrinozoApi<List<ProviderDto>> signedInProviderApi;
        
        /// <summary>
        /// sale order api callback
        /// </summary>
        private readonly PrinozoApi<SaleOrderDto> saleOrderApi;

        /// <summary>
        /// payment api call back
        /// </summary>
        private readonly PrinozoApi<PaymentDto> paymentApi;

        public PrinozoCloudService()
        {
            storeSettingApi = new PrinozoApi<List<GabsSetting>>();
            categoryApi = new PrinozoApi<List<CategoryDto>>();
            tableApi = new PrinozoApi<List<TableDto>>();
            deviceUserApi = new PrinozoApi<List<DeviceUserDto>>();
            signedInProviderApi = new PrinozoApi<List<ProviderDto>>();
            saleOrderApi = new PrinozoApi<SaleOrderDto>();
            paymentApi = new PrinozoApi<PaymentDto>();
        }

        /// <summary>
        /// make the api call to receive setting results
        /// convert the result with JSON and return it
        /// </summary>
        /// <returns>converted JSON result pulled from the Database</returns>
        public async Task<SqliteStoreSetting> GetStoreSettings()
        {
            var jsonSerializer = new JsonHelpers<List<GabsSetting>>();
            var result = await storeSettingApi.GetAsync("settings");
            var resultJsonConverted = jsonSerializer.JsonSerializer(result);
            return new SqliteStoreSetting { JsonStringProperty = resultJsonConverted };
        }

        /// <summary>
        /// make the api call to receive categories results
        /// convert the result with JSON and return it
        /// </summary>
        /// <returns>converted JSON result pulled from the Database</returns>
        public async Task<SqliteCategory> GetCategories()
        {
            var jsonSerializer = new JsonHelpers<List<CategoryDto>>();
            var result = await categoryApi.GetAsync("categories?activeOnly=true"); 
            var resultJsonConverted = jsonSerializer.JsonSerializer(result);
            return new SqliteCategory() { JsonStringProperty = resultJsonConverted };
        }

        /// <summary>
        /// make the api call to receive tables results
        /// convert the result with JSON and return it
        /// </summary>
        /// <returns>converted JSON result pulled from the Database</returns>
        public async Task<SqliteTable> GetTables()
        {
            var jsonSerializer = new JsonHelpers<List<TableDto>>();
            var result = await tableApi.GetAsync("tables"); 
            var resultJsonConverted = jsonSerializer.JsonSerializer(result);
            return new SqliteTable() { JsonStringProperty = resultJsonConverted };
        }

        /// <summary>
        /// make the api call to receive users results
        /// convert the result with JSON and return it
        /// </summary>
        /// <returns>converted JSON result pulled from the Database</returns>
        public async Task<SqliteDeviceUserList> GetDeviceUsers()
        {
            var jsonSerializer = new JsonHelpers<List<DeviceUserDto>>();
            var result = await deviceUserApi.GetAsync("DeviceUsers");  
            // A null or empty user list is stored as an empty JSON array, so readers of the record
            // always get a list rather than null.
            if (result != null && result.Any())
            {
                var resultJsonConverted = jsonSerializer.JsonSerializer(result);
                return new SqliteDeviceUserList { JsonStringProperty = resultJsonConverted };
            }

            // Empty array literal, kept in step with what the serializer produces for an empty
            // list.
            return new SqliteDeviceUserList { JsonStringProperty = "[]" };
        }

        /// <summary>
        /// make the api call to receive signedInProviders results
        /// convert the result with JSON and return it
        /// </summary>
        /// <returns>converted JSON result pulled from the Database</returns>
        public async Task<SqliteProviderList> GetSignedInProviders()
        {
            var database = new PrinozoDatabase();
            var jsonSerializer = new JsonHelpers<List<ProviderDto>>();

            // DateTime.Today is formatted as an invariant date-only value, so the date text the
            // server receives does not depend on device settings.
            var result = await signedInProviderApi.GetAsync(string.Format("providers?signedin=true&date={0}", Uri.EscapeDataString(DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))));
            var resultJsonConverted = jsonSerializer.JsonSerializer(result);
            return new SqliteProviderList() { JsonStringProperty = resultJsonConverted };
        }

        /// <summary>
        /// This method will
        /// 1. Do the Api call to the Server and receive the call back status
        /// 2. If the order is already exist in the server (Id>0) then it will update ( PUT Request)
        /// 3. If the order is not exist in the server (Id<=0) then it will post(POST Request)
        /// 4. This method returns ResultString Containing Success or Failure in case of failure
        ///    it has the error message
        /// </summary>
        /// <param name="sqliteSaleOrder">sales order received from the database</param>
        public async Task<string> PostSaleOrder(SqliteSaleOrder sqliteSaleOrder)
        {
            var jsonSerializer = new JsonHelpers<SaleOrderDto>();
            try
            {
                // Deserializing the stored JSON can throw, and the catch below turns that into the
                // returned message rather than letting it propagate.
                var dtoSaleOrder = jsonSerializer.JsonDeserializer(sqliteSaleOrder.JsonStringProperty);
                if (dtoSaleOrder != null)
                {
                    // A positive server Id marks an order that already exists there; zero or
                    // negative means it has not been sent yet.
                    if (dtoSaleOrder.Id > 0)
                    {
                        ResultString = await saleOrderApi.PutAsync("SaleOrders", dtoSaleOrder);
                    }
                    else //if not update, insert the SaleOrder
                    {
                        ResultString = await saleOrderApi.PostAsync("SaleOrders", dtoSaleOrder);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures return the exception message in place of the server response, so
                // callers have to tell success from failure by the text.
                ResultString = e.Message;
            }
            
            return ResultString;
        }

        /// <summary>
        /// This method will
        /// 1. Do the Api call to the Server and receive the call back status
        /// 2. If the order already has an order number then it will update ( PUT Request)
        /// 3. If the order has no order number then it will post(POST Request)
        /// 4. This method returns ResultString Containing Success or Failure in case of failure
        ///    it has the error message
        /// </summary>
        /// <param name="saleOrderDto">sales order to post</param>
        /// <param name="orderPrinted">flag for pushing order to Kitchen</param>
        public async Task<string> PostSaleOrder(SaleOrderDto saleOrderDto, bool orderPrinted = false)
        {
            try
            {
                if (saleOrderDto != null)
                {
                    // Only a printed order has its items flagged as on hold to the kitchen; the
                    // flag is never cleared here.
                    if (orderPrinted)
                    {
                        // SaleOrderItems and each item's SOItemCustomField_1 must be non-null;
                        // otherwise the loop throws and the catch returns that error's message.
                        foreach (var saleOrderItemDto in saleOrderDto.SaleOrderItems)
                        { 
                            saleOrderItemDto.SOItemCustomField_1.OnHoldToKitchen = true;
                        }
                    }
                    // This overload keys insert or update on OrderNumber, not on Id: any non-empty
                    // order number means the order is updated.
                    if (!string.IsNullOrEmpty(saleOrderDto.OrderNumber))
                    {
                        ResultString = await saleOrderApi.PutAsync("SaleOrders", saleOrderDto);
                    }
                    else //if not update, insert the SaleOrder
                    {
                        // The order date is stamped only on first insert, so updates keep the date
                        // the order was first posted with.
                        saleOrderDto.OrderDate = DateTime.Now;
                        ResultString = await saleOrderApi.PostAsync("SaleOrders", saleOrderDto);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions, network ones included, come back as message text rather than
                // propagating.
                ResultString = e.Message;
            }

            return ResultString;
        }

        /// <summary>
        /// Posts the order through PostSaleOrder and returns the server's copy, read back by the
        /// order number the server replies with. An empty reply or one containing "error" throws
        /// with the reply as the message.
        /// </summary>
        public async Task<SaleOrderDto> SubmitOrderAsync(SaleOrderDto saleOrderDto)
        {
            var result = await PostSaleOrder(saleOrderDto);
            if (string.IsNullOrEmpty(result) || result.ToLower().Contains("error"))
            {
                throw new Exception(result);
            }
            return await GetCloudTicketByOrderNumber(result.Replace("\"", ""));
        }

        public Task<SaleOrderDto> GetCloudTicketByOrderNumber(string orderNumber)
        {
            return saleOrderApi.GetAsync($"saleorders?ordernumber={orderNumber}");
        }

        /// <summary>
        /// The pending tickets the server holds.
        /// </summary>
        public Task<List<SaleOrderDto>> GetCloudPendingTickets()
        {
            return new PrinozoApi<List<SaleOrderDto>>().GetAsync("saleorders");
        }

        /// <summary>
        /// The provider's report for the dates given, asked in the restaurant form when the
        /// business type contains "Restaurant", as the provider report page does.
        /// </summary>
        public Task<ProviderReportDto> GetProviderReportByProviderId(DateTime startDate, DateTime endDate, long id)
        {
            var api = new PrinozoApi<ProviderReportDto>();
            if (App.BusinessType.Contains("Restaurant"))
            {
                return api.GetAsync($"providers/{id}?Start={startDate.Date}&End={endDate.Date}&isRestaurant=true");
            }
            return api.GetAsync($"providers/{id}?Start={startDate.Date}&End={endDate.Date}");
        }

        /// <summary>
        /// This method will
        /// 1. Post the payment to the Server (POST Request) and receive the call back status
        /// 2. This method returns ResultString Containing Success or Failure in case of failure
        ///    it has the error message
        /// </summary>
        /// <param name="paymentDto">payment object to post</param>
        public async Task<string> PostPayment(PaymentDto paymentDto)
        {
            try
            {
                if (paymentDto != null)
                {
                    // Payments are always posted, never updated, so sending the same payment twice
                    // creates two of them on the server.
                    ResultString = await paymentApi.PostAsync("Payments", paymentDto);
                }
            }
            catch (Exception e)
            {
                ResultString = e.Message;
            }

            return ResultString;
        }

        /// <summary>
        /// This method will
        /// 1. Post the payment to the Server (POST Request) and receive the call back status
        /// 2. This method returns ResultString Containing Success or Failure in case of failure
        ///    it has the error message
        /// </summary>
        /// <param name="sqlitePayment">payment object received from the database</param>
        public async Task<string> PostPayment(SqlitePayment sqlitePayment)
        {
            var jsonSerializer = new JsonHelpers<PaymentDto>();
            try
            {
                // A null sqlitePayment makes this line throw, and the catch returns that
                // exception's message.
                var dtoPayment = jsonSerializer.JsonDeserializer(sqlitePayment.JsonStringProperty);
                if (dtoPayment != null)
                {
                    ResultString = await paymentApi.PostAsync("Payments", dtoPayment);
                }
            }
            catch (Exception e)
            {
                ResultString = e.Message;
            }

            return ResultString;
        }
    }
}
