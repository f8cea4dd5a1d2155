/*
 * Raises SchedulePrint with the current time every five minutes from a background thread that the
 * constructor starts. Setting PrintTime from outside also raises the event, and handlers run on
 * whichever thread sets it.
 */
using System;
using System.Threading;
using BrineRex.Interfaces;

namespace BrineRex.Droid.Helpers
{
	public class TimingService : ITiming
	{

        const int PRINT_TIMER_INTERVAL = 300000; // 5 mintues

        DateTime _printTime;
		public event Action<DateTime> SchedulePrint;


        public TimingService()
        {
            StartAutoPrint();
        }

        public DateTime PrintTime
        {
            get => _printTime;
            set
            {
                _printTime = value;
                SchedulePrint?.Invoke(PrintTime);
            }
        }


        public void StartAutoPrint()
        {
			Thread thread = new Thread(GeneratePrintTimes);
			// As a background thread it does not keep the process alive; the loop never exits on
			// its own.
			thread.IsBackground = true;
			thread.Priority = ThreadPriority.Normal;
			thread.Start();
        }

        void GeneratePrintTimes()
        {
            // The first tick waits for the handler, which can only subscribe after construction.
            SpinWait.SpinUntil(() => SchedulePrint != null);
            while (true)
            {
                PrintTime = DateTime.Now;
                Thread.Sleep(PRINT_TIMER_INTERVAL);
            }
        }
    }
}
