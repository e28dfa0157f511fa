/*
 * Base for view models that raises PropertyChanged by property name, or by a lambda whose member
 * access supplies the name.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Utilities.MVVM
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Извещает об изменении свойства, заданного выражением: o => o.Property
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T, object>> property)
        {
            Expression body = property.Body;
            // A value-type property in a Func<T, object> lambda is boxed, which wraps the member
            // access in a Convert node; unwrapping it lets o => o.Count work like o => o.Name.
            if (body.NodeType == ExpressionType.Convert)
                body = ((UnaryExpression)body).Operand;
            // Anything but a member access, such as a method call, makes this cast throw.
            OnPropertyChanged(((MemberExpression)body).Member.Name);
        }
    }
}
