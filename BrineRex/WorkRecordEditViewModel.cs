/*
 * Splits a work record's start and end timestamps into separate date and time-of-day properties
 * for editing. The update command joins them again, sends the adjusted record with a PUT and shows
 * the server's reply as a toast. It then calls ReturnToPreviousPage, which must be assigned before
 * the command runs.
 */
using BrineRex.DtoModels;
using BrineRex.Helpers;
using BrineRex.Interfaces;
using System;
using Xamarin.Forms;

namespace BrineRex
{
	public class WorkRecordEditViewModel : BaseViewModel
	{
		public Action ReturnToPreviousPage;

		IDeviceInfo deviceInfo;
		public WorkRecordEditViewModel(ProviderWorkRecordDto workRecordDto)
		{
			Title = "EDIT WORK RECORDS";
			deviceInfo = DependencyService.Get<IDeviceInfo>();

			WR = workRecordDto;
			// Date keeps midnight of the day and TimeOfDay keeps the rest, so a start at 08:30
			// becomes that day at 00:00 plus 08:30:00.
			StartDate = WR.StartTime.Date;
			StartTime = WR.StartTime.TimeOfDay;
			EndDate = WR.EndTime.Date;
			EndTime = WR.EndTime.TimeOfDay;				

			UpdateCommand = new Command(OnUpdate);

		}

		private async void OnUpdate()
		{
			try
			{
				var api = new PrinozoApi<ProviderWorkRecordDto>();
				var resultMsg = await api.PutAsync("ProviderWorkRecords?adjust=true", new ProviderWorkRecordDto
				{ 
					Id = WR.Id, 
					ProviderId = WR.ProviderId,
					StartTime = StartDate.Add (StartTime),
					EndTime = EndDate.Add (EndTime),
					WorkingTime = EndDate.Add (EndTime) - StartDate.Add (StartTime)
				});

				deviceInfo.ShortToast(resultMsg.Replace("\"", ""));
				ReturnToPreviousPage.Invoke();
			}
			catch(Exception ex)
			{
				deviceInfo.ShortToast(ex.Message);
			}

		}           

		public Command UpdateCommand { get; private set; }

		ProviderWorkRecordDto wr;
		public ProviderWorkRecordDto WR 
		{ 
			get { return wr; }
			set { SetProperty (ref wr, value); }
		}

		DateTime startDate;
		public DateTime StartDate
		{ 
			get { return startDate; }
			set { SetProperty(ref startDate, value); }
		}

		DateTime endDate;
		public DateTime EndDate
		{ 
			get { return endDate; }
			set { SetProperty(ref endDate, value); }
		}

		TimeSpan startTime;
		public TimeSpan StartTime
		{ 
			get { return startTime; }
			set { SetProperty(ref startTime, value); }
		}

		TimeSpan endTime;
		public TimeSpan EndTime
		{ 
			get { return endTime; }
			set { SetProperty(ref endTime, value); }
		}
	}
}
