/*
 * Wraps a local SQLite store. InitDb builds the dataManager, creates every table and adds a device
 * row. Every other method reads that same dataManager field, so InitDb must have run on this
 * instance first. Lookups fetch users by passcode, unused device rows and PLU rows resolved to the
 * row that carries their price. They also fetch discounts or trees joined through the PluDiscDto
 * and PluTreeDto link rows. The save methods swap non-updated user or PLU rows for a new list
 * between DataManager transaction calls, and UpdateDeviceInfo rewrites one device row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using BrineRex.DtoModels;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrineRex.Models
{
    public class PrinozoDatabase
    {
        /// <summary>
        /// Assigned only by InitDb, and every other method dereferences it, so it stays null until
        /// InitDb has run on this instance.
        /// </summary>
        private DtoModels.DataManager dataManager;

        

        #region InitDb

        /// <summary>
        /// Each call builds a new DataManager that replaces the previous one. It blocks with Wait
        /// on each CreateTableAsync so every table exists before the insert, then awaits one
        /// DeviceInfoDto insert; calling it again adds another device row with the current App
        /// values.
        /// </summary>
        public async Task InitDb()
        {
            dataManager = new DtoModels.DataManager();
            dataManager.Database.CreateTableAsync<DeviceUserDto>().Wait();
            dataManager.Database.CreateTableAsync<PluDto>().Wait();
            dataManager.Database.CreateTableAsync<VoidDto>().Wait();
            dataManager.Database.CreateTableAsync<DiscRecordDto>().Wait();
            dataManager.Database.CreateTableAsync<TransactionLogDto>().Wait();
            dataManager.Database.CreateTableAsync<DiscountDto>().Wait();
            dataManager.Database.CreateTableAsync<PluDiscDto>().Wait();
            dataManager.Database.CreateTableAsync<PluTreeDto>().Wait();
            dataManager.Database.CreateTableAsync<TreeDto>().Wait();
            dataManager.Database.CreateTableAsync<ReceiptRecordDto>().Wait();
            dataManager.Database.CreateTableAsync<PluGroupDto>().Wait();
            dataManager.Database.CreateTableAsync<TenderLineItemDto>().Wait();
            dataManager.Database.CreateTableAsync<TlogDiscDto>().Wait();
            dataManager.Database.CreateTableAsync<TenderDto>().Wait();
            dataManager.Database.CreateTableAsync<AuditDto>().Wait();
            dataManager.Database.CreateTableAsync<AuditPluDetailDto>().Wait();
            dataManager.Database.CreateTableAsync<CrdtPurDto>().Wait();
            dataManager.Database.CreateTableAsync<PetCashEntryDto>().Wait();
            dataManager.Database.CreateTableAsync<TransactionTypeDto>().Wait();
            dataManager.Database.CreateTableAsync<ManufacturerDto>().Wait();
            dataManager.Database.CreateTableAsync<RemittanceDto>().Wait();
            dataManager.Database.CreateTableAsync<GpostxDto>().Wait();
            dataManager.Database.CreateTableAsync<GpostxDiscDto>().Wait();
            dataManager.Database.CreateTableAsync<LogDto>().Wait();
            dataManager.Database.CreateTableAsync<SystemLogDto>().Wait();
            dataManager.Database.CreateTableAsync<ClientPrinterInfoDto>().Wait();
            dataManager.Database.CreateTableAsync<DeviceInfoDto>().Wait();

            // DeviceInfoDto is in the creation list above, so this insert also works on a fresh store.
            DeviceInfoDto dto = new DeviceInfoDto();
            dto.IpAddress = App.Edm_Tmp_IP;
            dto.AssignedTo = App.ThisDevice;
            dto.MachineNo = App.MachineNo;
            await dataManager.Database.InsertAsync(dto);
        }

        #endregion

        #region SQLitesOfflineGetters
        /// <summary>
        /// Returns the first device row whose IsInUse is false and whose IpAddress is not the
        /// literal "0", or null when no row qualifies. Like every getter here, it first calls
        /// CreateTableAsync, which creates the table only if it is absent, so the query never runs
        /// against a missing table.
        /// </summary>
        public async Task<DeviceInfoDto> GetNotUsedDeviceInfo()
        {
            var dbConn = dataManager.Database;
            await dbConn.CreateTableAsync<DeviceInfoDto>();
            return await dbConn.Table<DeviceInfoDto>()
                                      .FirstOrDefaultAsync(i => i.IsInUse == false && i.IpAddress != "0");
        }

        /// <summary>
        /// Returns an empty list when no users are stored.
        /// </summary>
        public async Task<List<DeviceUserDto>> GetAllUsers()
        {
            var dbConn = dataManager.Database;
            await dbConn.CreateTableAsync<DeviceUserDto>();
            return await dbConn.Table<DeviceUserDto>().ToListAsync();
        }

        /// <summary>
        /// Returns the first user whose PassCode equals passCode, or null; if two users share a
        /// passcode, whichever row the query returns first wins.
        /// </summary>
        public async Task<DeviceUserDto> GetDeviceUserByPassCode(string passCode)
        {
            var dbConn = dataManager.Database;
            await dbConn.CreateTableAsync<DeviceUserDto>();
            var passCodeTable = await dbConn.Table<DeviceUserDto>().FirstOrDefaultAsync(u => u.PassCode.Equals(passCode));
            return passCodeTable;
        }
        
        /// <summary>
        /// The first lookup accepts a match on either Barcode or Code, and the loop then swaps that
        /// row for the row holding the price. For example, a value equal to row A's Code, where
        /// A.PricedPluCode names B and B prices itself, returns B rather than A.
        /// </summary>
        public async Task<PluDto> GetPluDetail(string barcode)
        {
            var dbConn = dataManager.Database;
            await dbConn.CreateTableAsync<PluDto>();
            Debug.WriteLine("barcode: "+ barcode);
            var dataResult = await dbConn.Table<PluDto>().FirstOrDefaultAsync(p=> p.Barcode.Equals(barcode) || p.Code.Equals(barcode));
            if (dataResult == null)
                return null;

            Boolean found = false;
            // Follows PricedPluCode links until it reaches a row that prices itself, for example A
            // -> B where B.PricedPluCode == B. A missing target or a cycle such as A -> B -> A
            // returns null.
            var visited = new HashSet<object>();
            // The visited set is keyed on PluCode, so each row can be entered at most once and the
            // loop ends after as many steps as there are distinct rows in the chain.
            while (!found)
            {
                if (dataResult == null || !visited.Add(dataResult.PluCode))
                    return null;
                if (dataResult.PluCode.Equals(dataResult.PricedPluCode))
                    found = true;
                else dataResult = await dbConn.Table<PluDto>().FirstOrDefaultAsync(p => p.PluCode.Equals(dataResult.PricedPluCode));
            }
           
            Debug.WriteLine(dataResult.PcaItemCode);
            return dataResult;
        }
        /// <summary>
        /// Resolves prices the same way as GetPluDetail, but the first lookup matches Code only, so
        /// a value that exists only as a Barcode returns null.
        /// </summary>
        public async Task<PluDto> GetPluDetailByCode(string code)
        {
            var dbConn = dataManager.Database;
            await dbConn.CreateTableAsync<PluDto>();
            Debug.WriteLine("code: " + code);
            var dataResult = await dbConn.Table<PluDto>().FirstOrDefaultAsync(p => p.Code.Equals(code));
            if (dataResult == null)
                return null;

            Boolean found = false;
            var visited = new HashSet<object>();
            while (!found)
            {
                if (dataResult == null || !visited.Add(dataResult.PluCode))
                    return null;
                if (dataResult.PluCode.Equals(dataResult.PricedPluCode))
                    found = true;
                else dataResult = await dbConn.Table<PluDto>().FirstOrDefaultAsync(p => p.PluCode.Equals(dataResult.PricedPluCode));
            }

            Debug.WriteLine(dataResult.PcaItemCode);
            return dataResult;
        }
        /// <summary>
        /// Resolves prices the same way as GetPluDetail, but the first lookup matches Barcode only,
        /// so a value that exists only as a Code returns null.
        /// </summary>
        public async Task<PluDto> GetPluDetailByBarcode(string barcode)
        {
            var dbConn = dataManager.Database;
            await dbConn.CreateTableAsync<PluDto>();
            Debug.WriteLine("code: " + barcode);
            var dataResult = await dbConn.Table<PluDto>().FirstOrDefaultAsync(p => p.Barcode.Equals(barcode));
            if (dataResult == null)
                return null;

            Boolean found = false;
            var visited = new HashSet<object>();
            while (!found)
            {
                if (dataResult == null || !visited.Add(dataResult.PluCode))
                    return null;
                if (dataResult.PluCode.Equals(dataResult.PricedPluCode))
                    found = true;
                else dataResult = await dbConn.Table<PluDto>().FirstOrDefaultAsync(p => p.PluCode.Equals(dataResult.PricedPluCode));
            }

            Debug.WriteLine(dataResult.PcaItemCode);
            return dataResult;
        }

        public async Task<DiscountDto> GetTlogDiscountById(VoidDto discId)
        {
            var dbConn = dataManager.Database;
            await dbConn.CreateTableAsync<DiscountDto>();
            return await dbConn.Table<DiscountDto>().FirstOrDefaultAsync(d => d.DiscId.Equals(discId));
        }

        /// <summary>
        /// Returns every discount row for transNo at sequence seqNo, or an empty list when none
        /// match.
        /// </summary>
        public async Task<List<DiscountDto>> GetTlogDiscounts(VoidDto transNo, int seqNo)
        {
            var dbConn = dataManager.Database;
            await dbConn.CreateTableAsync<DiscountDto>();
            return await dbConn.Table<DiscountDto>().Where(t => t.TransNo.Equals(transNo) && t.SeqNo == seqNo).ToListAsync();
        }

        /// <summary>
        /// Two-step join: it first collects the PluDiscDto links whose PluCode equals tranNo, then
        /// runs one query per link and keeps link order. A link whose DiscId has no discount adds a
        /// null entry, and duplicate links add the same discount twice.
        /// </summary>
        public async Task<List<DiscountDto>> GetPluDiscounts(string tranNo)
        {
            List<DiscountDto> lstResult = new List<DiscountDto>();
            var dbConn = dataManager.Database;
            await dbConn.CreateTableAsync<DiscountDto>();
            await dbConn.CreateTableAsync<PluDiscDto>();
            List<PluDiscDto> pluDiscount = await dbConn.Table<PluDiscDto>().Where(p => p.PluCode.Equals(tranNo)).ToListAsync();
            if (pluDiscount.Count > 0)
            {
                foreach (PluDiscDto item in pluDiscount)
                {
                    lstResult.Add(await dbConn.Table<DiscountDto>().FirstOrDefaultAsync(d => d.DiscId.Equals(item.DiscId)));
                }
            }
            return lstResult;
        }

        /// <summary>
        /// Uses the same join pattern as GetPluDiscounts, going through PluTreeDto to TreeDto, with
        /// the same null-entry and duplicate behaviour.
        /// </summary>
        public async Task<List<TreeDto>> GetPluTrees(string tranNo)
        {
            List<TreeDto> lstResult = new List<TreeDto>();
            var dbConn = dataManager.Database;
            await dbConn.CreateTableAsync<TreeDto>();
            await dbConn.CreateTableAsync<PluTreeDto>();
            List<PluTreeDto> result = await dbConn.Table<PluTreeDto>().Where(p => p.PluCode.Equals(tranNo)).ToListAsync();
            if (result.Count > 0)
            {
                foreach (PluTreeDto item in result)
                {
                    lstResult.Add(await dbConn.Table<TreeDto>().FirstOrDefaultAsync(d => d.TreeId.Equals(item.TreeId)));
                }
            }
            return lstResult;
        }

        /// <summary>
        /// Rows with Updated false are deleted and every item in plu is inserted, while rows with
        /// Updated true are kept; a null list only deletes. The delete and the inserts sit between
        /// BeginTransaction and CommitTransaction on the manager read below.
        /// </summary>
        public async Task SavePluMasterfile(List<PluDto> plu)
        {
            // Queues InitDb on App.Database for the main thread and does not wait for it, so the
            // rest of this method carries on with whatever dataManager this instance holds when
            // the next lines run.
            Device.BeginInvokeOnMainThread(async () => await App.Database.InitDb());

            var manager = this.dataManager;
            var dbConn = manager.Database;
            manager.BeginTransaction();
            await dbConn.CreateTableAsync<PluDto>();
            await dbConn.Table<PluDto>().DeleteAsync(p => p.Updated == false);
            if (plu != null)
            {
                foreach (var item in plu)
                {
                    await dbConn.InsertAsync(item);
                }
            }
            manager.CommitTransaction();
        }
        /// <summary>
        /// Uses the same replace pattern as SavePluMasterfile: DeviceUserDto rows with Updated
        /// false are dropped, then every given user is inserted.
        /// </summary>
        public async Task SaveDeviceUser(List<DeviceUserDto> deviceUser)
        {
            Device.BeginInvokeOnMainThread(async () => await App.Database.InitDb());

            var manager = this.dataManager;
            var dbConn = manager.Database;
            manager.BeginTransaction();
            await dbConn.CreateTableAsync<DeviceUserDto>();
            await dbConn.Table<DeviceUserDto>().DeleteAsync(p => p.Updated == false);
            if (deviceUser != null)
            {
                foreach (var item in deviceUser)
                {
                    await dbConn.InsertAsync(item);
                }
            }
            manager.CommitTransaction();
        }
        #endregion

        #region SQLitesOfflineMethods
        /// <summary>
        /// UpdateAsync overwrites the stored row that has the same primary key as device. Its
        /// affected-row count is discarded, so a device with no stored row leaves the table
        /// unchanged and raises no error.
        /// </summary>
        public async Task UpdateDeviceInfo(DeviceInfoDto device)
        {
            {
                var dbConn = dataManager.Database;
                this.dataManager.BeginTransaction();
                await dbConn.CreateTableAsync<DeviceInfoDto>();
                await dbConn.UpdateAsync(device);
                this.dataManager.CommitTransaction();
            }
        }
        #endregion
    }
}
