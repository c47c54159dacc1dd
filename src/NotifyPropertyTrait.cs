/*
 * Base for data objects that tell bound views when one of their properties changes.
 */
using System.ComponentModel;

namespace AlriRia {
    public class NotifyPropertyTrait : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
