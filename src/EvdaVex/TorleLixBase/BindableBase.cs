/*
 * Base for objects that report property changes. A derived setter calls SetProperty, which stores
 * the value and raises PropertyChanged under the caller's property name, but only when the value
 * actually differs.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EvdaVex.TorleLixBase
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Equals(object, object) counts two nulls as equal, so assigning null over null raises
            // nothing. Value types are boxed for this comparison.
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
