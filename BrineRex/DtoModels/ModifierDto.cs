/*
 * Holds one order modifier's note and price and builds a display Name from them. The class
 * implements INotifyPropertyChanged, but its setters only store values.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace BrineRex.DtoModels
{
    public class ModifierDto : INotifyPropertyChanged
    {
        public ModifierDto()
        {
        }

        public string Note { get; set; }
        public decimal Price { get; set; }
        public string Name
        {
            get
            {
                // "c" formats by the current culture, and a zero price adds nothing. So Note "X"
                // gives "X " at 0 and "X $1.50" at 1.5 under a US culture.
                var priceString = this.Price != 0 ? string.Format("{0:c}", Price) : string.Empty;
                return this.Note + " " + priceString;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged == null)
            {
                return;
            }
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
