using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace PremiumPlugInTemplate.ViewModel
{
    /// <summary>
    /// Base of the view models: tells the view that a property changed, by its name or by an
    /// expression naming it, such as () => ArticleName.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }
}
