/*
 * Pairs a target object with a public method found by name on that object's runtime type, so that
 * Invoke can later call the method by reflection with the arguments it is given.
 */
using System;
using System.Reflection;

namespace Replicator.Implementation.Helpers
{
    public struct MethodWrapper
    {
        #region Fields

        public readonly object Object;
        public readonly MethodInfo MethodInfo;

        #endregion

        #region Constructors

        public MethodWrapper(object obj, string mehtodName)
        {
            Object = obj;
            // GetMethod(string) looks only at public methods, and it throws
            // AmbiguousMatchException when the name is overloaded.
            MethodInfo = obj.GetType().GetMethod(mehtodName);
        }

        #endregion

        #region Public Methods

        public object Invoke(params object[] args)
        {
            return MethodInfo.Invoke(Object, args);
        }

        #endregion
    }
}
