using System.ComponentModel;

namespace BindableObjectDemo
{
    /// <summary>
    /// Base of the objects that user interfaces bind to: it raises PropertyChanged by name.
    /// </summary>
    public class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
