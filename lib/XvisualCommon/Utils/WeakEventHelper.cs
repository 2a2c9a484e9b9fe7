using System.ComponentModel;
using System.Linq.Expressions;

namespace XvisualCommon.Utils
{
    public static class WeakEventHelper
    {
        /// <summary>
        /// Calls onChanged when the property named by prop changes on source. The handler stays
        /// subscribed while the source lives (a document's form and its tab close together).
        /// </summary>
        public static void BindPropertyChanged<T>(T source, Expression<Func<T, object>> prop, Action onChanged)
            where T : INotifyPropertyChanged
        {
            var body = prop.Body is UnaryExpression unary ? unary.Operand : prop.Body;
            string name = ((MemberExpression)body).Member.Name;
            source.PropertyChanged += (_, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                    onChanged();
            };
        }
    }
}
