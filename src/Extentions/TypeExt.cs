using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Obravel.Extentions
{
    public static class TypeExt
    {
        private static readonly ConcurrentDictionary<Tuple<Type, Type>, object> cache = new ConcurrentDictionary<Tuple<Type, Type>, object>();

        /// <summary>
        /// The public properties of the type that carry TAttribute, looked up once per type and
        /// attribute. Callers share the returned list and must not change it.
        /// </summary>
        public static List<CachedProperty<TAttribute>> GetCachedProperties<TAttribute>(this Type type) where TAttribute : Attribute
        {
            return (List<CachedProperty<TAttribute>>)cache.GetOrAdd(Tuple.Create(type, typeof(TAttribute)), key => key.Item1.GetProperties()
                .Select(x => new CachedProperty<TAttribute>(x, x.GetCustomAttribute<TAttribute>()))
                .Where(x => x.AttributeT != null)
                .ToList());
        }
    }
}
