using Microsoft.MediaCenter.UI;

namespace DhtWmc.Code
{
    /// <summary>
    /// Media Center model base of the view models: a change is raised as ModelItem's
    /// PropertyChanged, which the pages bind to.
    /// </summary>
    public class BindableObject : ModelItem
    {
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            FirePropertyChanged(propertyName);
        }
    }
}
