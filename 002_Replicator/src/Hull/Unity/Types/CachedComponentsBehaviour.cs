using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Hull.Unity.Types
{
    /// <summary>
    /// A behaviour whose Awake fills every field marked [CacheComponent], private ones and those of
    /// base classes included, with GetComponent of the field's type. Overrides call base.Awake().
    /// </summary>
    public class CachedComponentsBehaviour : MonoBehaviour
    {
        private static readonly Dictionary<Type, FieldInfo[]> CachedFields = new Dictionary<Type, FieldInfo[]>();

        protected virtual void Awake()
        {
            foreach (var field in GetCachedFields(GetType()))
                field.SetValue(this, GetComponent(field.FieldType));
        }

        private static FieldInfo[] GetCachedFields(Type type)
        {
            FieldInfo[] fields;
            if (CachedFields.TryGetValue(type, out fields))
                return fields;

            var list = new List<FieldInfo>();
            for (var t = type; t != typeof(CachedComponentsBehaviour); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(CacheComponentAttribute), false))
                        list.Add(field);
                }
            }
            fields = list.ToArray();
            CachedFields[type] = fields;
            return fields;
        }
    }
}
