/*
 * Describes a table by its name, occupancy and active state, plus GroupPeople, which pairs a name
 * with an int Number.
 */
using System.ComponentModel;

namespace BrineRex.DtoModels
{
    public class TableDto : INotifyPropertyChanged
    {
        public long Id { get; set; }
        public string Name { get; set; }        
        public bool IsOccupied { get; set; }
        public bool Active { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name)
        {
            // Returns early when no handler is attached, so the event is never invoked while it is
            // null.
            if (PropertyChanged == null) return;

            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }

    public class GroupPeople
    {
        public string Name { get; set; }
        public int Number { get; set; }
    }
}
