/*
 * Provides reflection helpers that move values between objects and string-keyed dictionaries. One
 * fills a new object from a dictionary; the other reads given properties into one.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;

namespace Dortevel.Model
{
    public class Options
    {
        public Options()
        { }

        bool CacheMode { get; set; }

    }
    public static class ObjectExtensions
    {
        /// <summary>
        /// Each key must match a property name of T exactly, and its value must be assignable to
        /// that property. An unknown key makes GetRuntimeProperty return null, so the SetValue call
        /// after it throws.
        /// </summary>
        public static T ToObject<T>(this IDictionary<string, object> source)
           where T : class, new()
        {
            var someObject = new T();
            var someObjectType = someObject.GetType();

            foreach (var item in source)
            {
                someObjectType
                         .GetRuntimeProperty(item.Key)
                         .SetValue(someObject, item.Value, null);
            }

            return someObject;
        }


        /// <summary>
        /// Treats source as a PropertyInfo array and reads each property's value from par. Keys are
        /// lowercased names, so two properties whose names differ only in case make Add throw.
        /// </summary>
        public static IDictionary<string, object> AsDictionary(this object source, object par)
        {
            var properties = (System.Reflection.PropertyInfo[])source;
            var fields = (IDictionary<string, object>) new Dictionary<string, object>();
            foreach (var propInfo in properties)
            {
                fields.Add(propInfo.Name.ToLower(), propInfo.GetValue(par));
            }
            return fields;
        }
    }
}
