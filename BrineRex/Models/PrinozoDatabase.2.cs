/*
 * Wraps one SQLite connection from the platform ISqlite service and gives each locally stored
 * entity save, read and delete methods, all run under one static lock. Saves use Update for a
 * nonzero ID and Insert otherwise, and list reads copy rows into a List while the lock is held.
 * Sale orders, tables, categories and device users keep their real content as JSON text in
 * JsonStringProperty, which the custom methods turn into DTOs with JsonHelpers. The Task-returning
 * methods do that parsing on the thread pool. Every other member reads the connection field
 * directly, so each relies on the constructor having found a connection, as IsConnected records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using SQLite;
using Xamarin.Forms;

namespace BrineRex.Models
{
    public class PrinozoDatabase
    {
        /// <summary>
        /// False when the platform service returned no connection; the constructor sets it once and
        /// this class does not change it afterwards.
        /// </summary>
        public bool IsConnected;
        private SQLiteConnection database;
        /// <summary>
        /// Static, so all instances share one lock and their calls run one at a time even when each
        /// holds its own connection.
        /// </summary>
        private static object locker = new object ();

        /// <summary>
        /// Runs CreateTable for every entity on each construction; sqlite-net's CreateTable adds a
        /// missing table and leaves an existing one with its rows in place, so reopening keeps
        /// stored data.
        /// </summary>
        public PrinozoDatabase ()
        {
            database = DependencyService.Get<ISqlite> ().GetConnection();

            // With no connection the constructor stops before creating any table, and IsConnected
            // stays false.
            if (database == null) {
                IsConnected = false;
                return;
            }
                
            // create the tables
            database.CreateTable<ServerConnection> ();
            database.CreateTable<AppSettings> ();
            database.CreateTable<TerminalConnection> ();
            database.CreateTable<SqliteStoreSetting> ();
            database.CreateTable<SqliteCategory> ();
            database.CreateTable<SqliteTable> ();
            database.CreateTable<SqliteSaleOrder> ();
            database.CreateTable<SqlitePayment> ();
            database.CreateTable<SqliteDeviceUserList> ();
            database.CreateTable<SqliteProviderList> ();
            database.CreateTable<Jwt> ();
            database.CreateTable<SqliteLog> ();
            IsConnected = true;

        }

        #region Jwt CRUD

        // method to get the latest Jwt
        public Jwt GetJwt ()
        {
            lock (locker) {
                // The latest expiry wins: with rows expiring at 10:00 and 11:00 UTC the 11:00 row
                // is returned; null when the table is empty.
                return database.Table<Jwt> ().OrderByDescending (x => x.utcexp).FirstOrDefault ();
            }
        }

        // method to update or insert a new record
        public void SaveJwt(Jwt jwt)
        {
            // Once any Jwt row exists every save is an Update, which sqlite-net matches on the
            // object's ID primary key; only a save into an empty table inserts.
            lock (locker)
            {
                if (database.Table<Jwt>().Any())
                {
                    database.Update(jwt);
                }
                else
                {
                    database.Insert(jwt);
                }
            }
        }

        #endregion

        #region ServerConnection CRUD
        /// <summary>
        /// Returns the row's ID: for an existing row the one passed in, for a new row the value
        /// sqlite-net writes back into the auto-increment ID after inserting.
        /// </summary>
        public int SaveServerConnection (ServerConnection serverConn)
        {
            lock (locker) {
                // ID 0 marks an unsaved object; any nonzero ID goes to Update, whether or not a
                // row with that ID exists.
                if (serverConn.ID != 0) {
                    database.Update (serverConn);
                    return serverConn.ID;
                } else {
                    database.Insert (serverConn);
                    return serverConn.ID;
                }
            }
        }

        // Retrieve all rows
        public IEnumerable<ServerConnection> GetAllServerConnections ()
        {
            lock (locker) {
                // ToList runs the query while the lock is held, so the caller gets a finished copy
                // and enumerating it later does not touch the connection.
                return (from s in database.Table<ServerConnection>() select s).ToList ();
            }
        }

        // Retrieve single row
        public ServerConnection GetServerConnection (int id)
        {
            lock (locker) {
                // Null when no row has this ID.
                return database.Table<ServerConnection>().Where (s => s.ID == id).FirstOrDefault ();
            }
        }

        // Delete row
        public int DeleteServerConnection (int id)
        {
            lock (locker) {
                // Deletes by primary key and returns how many rows were removed, 0 when the ID is
                // not present.
                return database.Delete<ServerConnection>(id);
            }
        }
        #endregion

        #region AppSettings CRUD
        /// <summary>
        /// Same rule as SaveServerConnection: ID 0 inserts, any other ID updates, and the returned
        /// ID is the row's ID afterwards.
        /// </summary>
        public int SaveAppSetting (AppSettings appSetting)
        {
            lock (locker) {
                if (appSetting.ID != 0) {
                    database.Update (appSetting);
                    return appSetting.ID;
                } else {
                    database.Insert (appSetting);
                    return appSetting.ID;
                }
            }
        }

        public IEnumerable<AppSettings> GetAllAppSettings ()
        {
            lock (locker) {
                return (from s in database.Table<AppSettings>() select s).ToList ();
            }
        }

        // Retrieve single row
        public AppSettings GetAppSettings (int id)
        {
            lock (locker) {
                return database.Table<AppSettings>().Where (s => s.ID == id).FirstOrDefault ();
            }
        }

        // Delete row
        public int DeleteAppSettings (int id)
        {
            lock (locker) {
                return database.Delete<AppSettings>(id);
            }
        }
        #endregion

        #region TerminalConnection CRUD
        /// <summary>
        /// Follows the same ID rule; the TerminalConnection ID column is auto-increment, so the
        /// first save fills in the ID used by later updates.
        /// </summary>
        public int SaveTerminalConnection (TerminalConnection terminalSetting)
        {
            lock (locker) {
                if (terminalSetting.ID != 0) {
                    database.Update (terminalSetting);
                    return terminalSetting.ID;
                } else {
                    database.Insert (terminalSetting);
                    return terminalSetting.ID;
                }
            }
        }

        // Retrieve all rows
        public IEnumerable<TerminalConnection> GetAllTerminalConnections ()
        {
            lock (locker) {
                return (from s in database.Table<TerminalConnection>() select s).ToList ();
            }
        }

        // Retrieve single row
        public TerminalConnection GetTerminalConnection (int id)
        {
            lock (locker) {
                return database.Table<TerminalConnection>().Where (s => s.ID == id).FirstOrDefault ();
            }
        }

        // Delete row
        public int DeleteTerminalConnection (int id)
        {
            lock (locker) {
                return database.Delete<TerminalConnection>(id);
            }
        }
        #endregion

        #region StoreSetting CRUD
        /// <summary>
        /// Inserts when ID is 0, otherwise updates the row with that ID, then returns the ID.
        /// </summary>
        public int SaveStoreSetting (SqliteStoreSetting storeSetting)
        {
            lock (locker) {
                if (storeSetting.ID != 0) {
                    database.Update (storeSetting);
                    return storeSetting.ID;
                } else {
                    database.Insert (storeSetting);
                    return storeSetting.ID;
                }
            }
        }

        // Retrieve all rows
        public IEnumerable<SqliteStoreSetting> GetAllStoreSettings ()
        {
            lock (locker) {
                return (from s in database.Table<SqliteStoreSetting>() select s).ToList ();
            }
        }

        // Retrieve single row
        public SqliteStoreSetting GetStoreSetting (int id)
        {
            lock (locker) {
                return database.Table<SqliteStoreSetting>().Where (s => s.ID == id).FirstOrDefault ();
            }
        }

        // Delete row
        public int DeleteStoreSetting (int id)
        {
            lock (locker) {
                return database.Delete<SqliteStoreSetting>(id);
            }
        }
        #endregion

        #region SqliteCategory CRUD
        /// <summary>
        /// GetCategoryDtoList reads only the last row that GetAllCategories returns, so each insert
        /// here can change which cached menu the product and modifier lookups use.
        /// </summary>
        public int SaveCategory (SqliteCategory category)
        {
            lock (locker) {
                if (category.ID != 0) {
                    database.Update (category);
                    return category.ID;
                } else {
                    database.Insert (category);
                    return category.ID;
                }
            }
        }

        // Retrieve all rows
        public IEnumerable<SqliteCategory> GetAllCategories ()
        {
            lock (locker) {
                return (from s in database.Table<SqliteCategory>() select s).ToList ();
            }
        }

        // Retrieve single row
        public SqliteCategory GetCategory (int id)
        {
            lock (locker) {
                return database.Table<SqliteCategory>().Where (s => s.ID == id).FirstOrDefault ();
            }
        }

        // Delete row
        public int DeleteCategory (int id)
        {
            lock (locker) {
                return database.Delete<SqliteCategory>(id);
            }
        }
        #endregion

        #region SqliteTable CRUD
        /// <summary>
        /// GetAllTableDto reads only the first row returned, so while that row exists a second
        /// inserted row is not seen by it.
        /// </summary>
        public int SaveTable (SqliteTable table)
        {
            lock (locker) {
                if (table.ID != 0) {
                    database.Update (table);
                    return table.ID;
                } else {
                    database.Insert (table);
                    return table.ID;
                }
            }
        }

        // Retrieve all rows
        public IEnumerable<SqliteTable> GetAllTables ()
        {
            lock (locker) {
                return (from s in database.Table<SqliteTable>() select s).ToList ();
            }
        }

        // Retrieve single row
        public SqliteTable GetTable (int id)
        {
            lock (locker) {
                return database.Table<SqliteTable>().Where (s => s.ID == id).FirstOrDefault ();
            }
        }

        // Delete row
        public int DeleteTable (int id)
        {
            lock (locker) {
                return database.Delete<SqliteTable>(id);
            }
        }
        #endregion

        #region SqliteDeviceUserList CRUD
        /// <summary>
        /// GetDeviceUserDtoList reads the last row returned, so inserting a new row here changes
        /// the list used for passcode lookups without deleting the old row.
        /// </summary>
        public int SaveDeviceUserList (SqliteDeviceUserList deviceUser)
        {
            lock (locker) {
                if (deviceUser.ID != 0) {
                    database.Update (deviceUser);
                    return deviceUser.ID;
                } else {
                    database.Insert (deviceUser);
                    return deviceUser.ID;
                }
            }
        }

        // Retrieve all rows
        public IEnumerable<SqliteDeviceUserList> GetAllDeviceUserLists ()
        {
            lock (locker) {
                return (from s in database.Table<SqliteDeviceUserList>() select s).ToList ();
            }
        }

        // Retrieve single row
        public SqliteDeviceUserList GetDeviceUserList (int id)
        {
            lock (locker) {
                return database.Table<SqliteDeviceUserList>().Where (s => s.ID == id).FirstOrDefault ();
            }
        }

        // Delete row
        public int DeleteDeviceUserList (int id)
        {
            lock (locker) {
                return database.Delete<SqliteDeviceUserList>(id);
            }
        }
        #endregion

        #region SqliteProviderList CRUD
        /// <summary>
        /// Provider rows follow the same ID rule; none of the custom methods below parse them into
        /// DTOs.
        /// </summary>
        public int SaveProviderList (SqliteProviderList providerList)
        {
            lock (locker) {
                if (providerList.ID != 0) {
                    database.Update (providerList);
                    return providerList.ID;
                } else {
                    database.Insert (providerList);
                    return providerList.ID;
                }
            }
        }

        // Retrieve all rows
        public IEnumerable<SqliteProviderList> GetAllProviderLists ()
        {
            lock (locker) {
                return (from s in database.Table<SqliteProviderList>() select s).ToList ();
            }
        }

        // Retrieve single row
        public SqliteProviderList GetProviderList (int id)
        {
            lock (locker) {
                return database.Table<SqliteProviderList>().Where (s => s.ID == id).FirstOrDefault ();
            }
        }

        // Delete row
        public int DeleteProviderList (int id)
        {
            lock (locker) {
                return database.Delete<SqliteProviderList>(id);
            }
        }
        #endregion

        #region SqliteSaleOrder CRUD
        /// <summary>
        /// UpdateSaleOrder also finishes here, so the same ID rule decides how a changed order is
        /// written.
        /// </summary>
        public int SaveSaleOrder (SqliteSaleOrder saleOrder)
        {
            lock (locker) {
                if (saleOrder.ID != 0) {
                    database.Update (saleOrder);
                    return saleOrder.ID;
                } else {
                    database.Insert (saleOrder);
                    return saleOrder.ID;
                }
            }
        }

        /// <summary>
        /// Finds the stored row by the DTO's LocalId, copies OrderNumber, marks the order Paid when
        /// less than a cent is due, records IsPosted and replaces the stored JSON; when no row has
        /// that LocalId nothing is written.
        /// </summary>
        public void UpdateSaleOrder(SaleOrderDto mySaleOrder, bool IsPosted)
        {
            // GetSaleOrder and SaveSaleOrder each take the lock on their own, so the read and the
            // write are two separately locked steps.
            SqliteSaleOrder saleOrder = GetSaleOrder(mySaleOrder.LocalId);
            if (saleOrder != null)
            {
                saleOrder.OrderNumber = mySaleOrder.OrderNumber;
                // Example: BalanceDue 0.004 sets Paid, while 0.01 or more leaves the status
                // unchanged; a negative balance also counts as paid. This method only ever sets
                // Paid and never sets a status back.
                if (mySaleOrder.BalanceDue < 0.01m)
                {
                    saleOrder.OrderStatus = SqliteOrderStatus.Paid;
                }
                
                saleOrder.IsPosted = IsPosted;

                var jhelpres = new JsonHelpers<SaleOrderDto>();
                // The stored JSON becomes exactly the incoming DTO, replacing the previous
                // serialized order as a whole rather than merging into it.
                saleOrder.JsonStringProperty = jhelpres.JsonSerializer(mySaleOrder);
                SaveSaleOrder(saleOrder);
            }
        }

        // Retrieve all rows
        public IEnumerable<SqliteSaleOrder> GetAllSaleOrders ()
        {
            lock (locker) {
                return (from s in database.Table<SqliteSaleOrder>() select s).ToList ();
            }
        }

        public IEnumerable<SqliteSaleOrder> GetAllSaleOrders(DateTime date)
        {
            lock (locker)
            {
                // Matches on the date part only; any time of day in the date argument is ignored.
                var dayStart = date.Date;
                var nextDay = dayStart.AddDays(1);
                // For a date at 14:30, dayStart is that day's midnight and nextDay the next
                // midnight; an order at 23:59 that day matches, one at the next midnight does not.
                var query = database.Table<SqliteSaleOrder>().Where(s => s.OrderDate >= dayStart && s.OrderDate < nextDay);

                return query.Select(s => s).ToList();
            }
        }

        // Retrieve single row
        public SqliteSaleOrder GetSaleOrder (int id)
        {
            lock (locker) {
                return database.Table<SqliteSaleOrder>().Where (s => s.ID == id).FirstOrDefault ();
            }
        }

        /// <summary>
        /// Pending orders of any date; GetTodayPendingSaleOrders adds a filter for today onward.
        /// </summary>
        public IEnumerable<SqliteSaleOrder> GetPendingSaleOrders ()
        {
            lock (locker) {
                return database.Table<SqliteSaleOrder>().Where (s => s.OrderStatus == SqliteOrderStatus.Pending);

            }
        }

        public IEnumerable<SqliteSaleOrder> GetUnpostedPaidSaleOrders ()
        {
            lock (locker) {

                // only get orders created 15 mins ago & unposted, to avoid errors during syncing simultaneously
                var earlierTime = DateTime.Now.AddMinutes(-15);

                // At 12:30 local time this returns paid, unposted orders dated before 12:15; an
                // order dated 12:20 waits for a later call.
                return database.Table<SqliteSaleOrder>().Where(s => s.IsPosted == false 
                                                                && s.OrderStatus == SqliteOrderStatus.Paid
                                                                && s.OrderDate < earlierTime);

            }
        }

        /// <summary>
        /// Pending orders dated today or later, read at once inside the lock.
        /// </summary>
        public IEnumerable<SqliteSaleOrder> GetTodayPendingSaleOrders ()
        {
            lock (locker) {
                // DateTime.Today is read once, as local midnight, before the query runs.
                var today = DateTime.Today;
                return database.Table<SqliteSaleOrder>().Where (s => s.OrderStatus == SqliteOrderStatus.Pending && s.OrderDate >= today).ToList ();
            }
        }

        /// <summary>
        /// The order stored in the row with this local id, or null when there is no such row;
        /// isPosted tells whether the row was sent to the server.
        /// </summary>
        public SaleOrderDto GetSaleOrderDto (long id, out bool isPosted)
        {
            // The long id is cast to int because the ID column is int.
            var saleOrder = GetSaleOrder ((int)id);
            // isPosted is false both for an unposted row and for a missing one, so callers tell
            // the two apart by the null return.
            isPosted = saleOrder != null && saleOrder.IsPosted;
            return saleOrder == null ? null : new JsonHelpers<SaleOrderDto>().JsonDeserializer (saleOrder.JsonStringProperty);
        }

        /// <summary>
        /// Stored orders dated from startDate to the end of endDate's day that are untipped and
        /// have an item served by this provider.
        /// </summary>
        public Task<List<SaleOrderDto>> GetUntippedSaleOrders (ProviderDto provider, DateTime startDate, DateTime endDate)
        {
            // Runs on a thread pool thread; only the row query holds the lock, and each order's
            // JSON is parsed after the lock is released.
            return Task.Run(() =>
            {
                var from = startDate.Date;
                // The upper bound is exclusive: a startDate and endDate on the same day cover that
                // whole day, midnight to midnight.
                var to = endDate.Date.AddDays(1);
                List<SqliteSaleOrder> saleOrders;
                lock (locker) {
                    saleOrders = database.Table<SqliteSaleOrder>().Where (s => s.OrderDate >= from && s.OrderDate < to).ToList ();
                }
                var jHelp = new JsonHelpers<SaleOrderDto>();
                // Every order in the range is fully parsed before filtering; an order matches when
                // Untipped is true and at least one item carries the provider's Id.
                return saleOrders.Select (s => jHelp.JsonDeserializer (s.JsonStringProperty))
                                 .Where (o => o.Untipped && o.SaleOrderItems.Any (i => i.ProviderId == provider.Id)).ToList ();
            });
        }

        // Delete row
        public int DeleteSaleOrder (int id)
        {
            lock (locker) {
                return database.Delete<SqliteSaleOrder>(id);
            }
        }
        #endregion

        #region SqlitePayment CRUD
        /// <summary>
        /// Inserts when ID is 0, otherwise updates; a payment saved with IsPosted false is later
        /// returned by GetUnpostedPayments.
        /// </summary>
        public int SavePayment (SqlitePayment payment)
        {
            lock (locker) {
                if (payment.ID != 0) {
                    database.Update (payment);
                    return payment.ID;
                } else {
                    database.Insert (payment);
                    return payment.ID;
                }
            }
        }

        public IEnumerable<SqlitePayment> GetUnpostedPayments()
        {
            lock (locker)
            {

                // Payments with IsPosted false, whatever their date.
                return database.Table<SqlitePayment>().Where(s => s.IsPosted == false);

            }
        }

        // Retrieve all rows
        public IEnumerable<SqlitePayment> GetAllPayments ()
        {
            lock (locker) {
                return (from s in database.Table<SqlitePayment>() select s).ToList ();
            }
        }

        // Retrieve single row
        public SqlitePayment GetPayment (int id)
        {
            lock (locker) {
                return database.Table<SqlitePayment>().Where (s => s.ID == id).FirstOrDefault ();
            }
        }

        // Delete row
        public int DeletePayment (int id)
        {
            lock (locker) {
                return database.Delete<SqlitePayment>(id);
            }
        }
        #endregion

        #region SqliteLog CRUD
        public int SaveLog (SqliteLog log)
        {
            lock (locker) {
                // Logs are always inserted, even when the object already has an ID, unlike the
                // save methods above that update on a nonzero ID.
                database.Insert (log);
                return log.ID;
            }
        }
        #endregion

        #region custom methods

        /// <summary>
        /// The cached table list (the one table row holds it as JSON); empty when nothing is cached.
        /// </summary>
        public List<TableDto> GetAllTableDto()
        {
            // GetAllTables copies every row, then only the first is used; with no rows a new empty
            // list is returned on each call.
            var table = GetAllTables().FirstOrDefault();
            return table == null ? new List<TableDto>() : new JsonHelpers<List<TableDto>>().JsonDeserializer(table.JsonStringProperty);
        }

        /// <summary>
        /// The cached menu: the last category row holds the whole category list as JSON.
        /// </summary>
        private List<CategoryDto> GetCategoryDtoList()
        {
            // LastOrDefault takes the row the query returns last, so after several category
            // inserts the last one listed supplies the menu.
            var category = GetAllCategories().LastOrDefault();
            return category == null ? new List<CategoryDto>() : new JsonHelpers<List<CategoryDto>>().JsonDeserializer(category.JsonStringProperty);
        }

        public Task<ProductDto> GetProductDtoById(long id)
        {
            // Each call reads and parses the cached menu again, then searches every product of
            // every list product of every category; null when no product has the id.
            return Task.Run(() => GetCategoryDtoList().SelectMany(c => c.ListProducts).SelectMany(l => l.Products).FirstOrDefault(p => p.Id == id));
        }

        public Task<ListProductDto> GetListProductDtoById(long id)
        {
            // Searches list products across all categories and returns the first with the id, or
            // null when none has it.
            return Task.Run(() => GetCategoryDtoList().SelectMany(c => c.ListProducts).FirstOrDefault(l => l.Id == id));
        }

        /// <summary>
        /// The modifiers of the cached category; empty when the category is not in the cache.
        /// </summary>
        public Task<List<ModifierDto>> GetModifiersByCategoryId(long id)
        {
            return Task.Run(() => GetCategoryDtoList().FirstOrDefault(c => c.Id == id)?.Modifiers.ToList() ?? new List<ModifierDto>());
        }

        /// <summary>
        /// Returns the first device user whose PassCode equals the given string exactly (ordinal,
        /// case-sensitive), or null when none match or no list is cached.
        /// </summary>
        public async Task<DeviceUserDto> GetDeviceUserByPassCode(string passcode)
        {
            DeviceUserDto deviceUSerDto = null;
            var deviceUsers = await GetDeviceUserDtoList();
            foreach (var item in deviceUsers)
            {
                if (item.PassCode == passcode)
                {
                    deviceUSerDto = item;
                    break;
                }
            }

            return deviceUSerDto;
        }

        /// <summary>
        /// Parses the JSON of the last device user row on the thread pool; with no rows it returns
        /// a new empty list.
        /// </summary>
        public Task<List<DeviceUserDto>> GetDeviceUserDtoList()
        {
            return Task.Run(() =>
            {
                var deviceUserDtos = new List<DeviceUserDto>();
                
                var deviceUser = GetAllDeviceUserLists().LastOrDefault();
                if (deviceUser != null )
                {
                    var jHelp = new JsonHelpers<List<DeviceUserDto>>();
                    deviceUserDtos = jHelp.JsonDeserializer(deviceUser.JsonStringProperty);
                }

                return deviceUserDtos;

            });
        }
        #endregion

    }
}
