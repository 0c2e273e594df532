/*
 * Pairs a property with its attribute so that both come from a single reflection lookup. GetValue
 * and SetValue pass a null index, so they only suit non-indexed properties.
 */
using System;
using System.Reflection;

namespace Obravel.Extentions
{
    public class CachedProperty<T> where T : Attribute
    {
        private readonly PropertyInfo propertyInfo;
        private readonly T attribute;

        public CachedProperty(PropertyInfo propertyInfo, T attribute)
        {
            this.propertyInfo = propertyInfo;
            this.attribute = attribute;
        }

        public PropertyInfo PropertyInfo { get { return propertyInfo; } }
        public T AttributeT { get { return attribute; } }

        public object GetValue(object obj)
        {
            return propertyInfo.GetValue(obj, null);
        }

        public void SetValue(object obj, object value)
        {
            // The value must fit the property type, or reflection throws.
            propertyInfo.SetValue(obj, value, null);
        }
    }
}
