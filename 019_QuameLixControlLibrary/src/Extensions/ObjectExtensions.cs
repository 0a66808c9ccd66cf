using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace QuameLix.ControlLibrary.Extensions
{
    /// <summary>
    /// Deep copy of an object graph through its fields (public and private, base classes included).
    /// Strings and other primitive values are shared, arrays and objects are copied, an object met
    /// twice is copied once, and delegates (event handlers) are not carried over.
    /// </summary>
    public static class ObjectExtensions
    {
        public static T Copy<T>(this T original)
        {
            // Identity comparison keeps apart objects that override Equals. The map from original
            // to copy resolves cycles and shared references.
            return (T)CopyObject(original, new Dictionary<object, object>(ReferenceComparer.Instance));
        }

        private static object CopyObject(object original, IDictionary<object, object> copies)
        {
            if (original == null)
                return null;
            var type = original.GetType();
            if (IsShared(type))
                return original;
            // Fields that hold delegates come back null in the copy.
            if (typeof(Delegate).IsAssignableFrom(type))
                return null;
            object existing;
            if (copies.TryGetValue(original, out existing))
                return existing;

            var array = original as Array;
            if (array != null)
            {
                // Clone keeps the rank and lower bounds. For an element type that is shared, this
                // shallow copy is already the whole copy.
                var arrayCopy = (Array)array.Clone();
                // The copy is registered before the items are copied, so an item that refers back
                // to this array gets the copy.
                copies.Add(original, arrayCopy);
                if (!IsShared(type.GetElementType()))
                {
                    var indices = new int[array.Rank];
                    CopyArrayItems(array, arrayCopy, 0, indices, copies);
                }
                return arrayCopy;
            }

            // No constructor or field initializer runs here; every field is set from the original
            // below.
            var copy = FormatterServices.GetUninitializedObject(type);
            copies.Add(original, copy);
            // Each base type is read with DeclaredOnly, because its private fields are not listed
            // for the derived type.
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(original);
                    field.SetValue(copy, IsShared(field.FieldType) ? value : CopyObject(value, copies));
                }
            }
            return copy;
        }

        private static void CopyArrayItems(Array source, Array target, int dimension, int[] indices, IDictionary<object, object> copies)
        {
            // The loop runs from lower to upper bound, so arrays that don't start at 0 are copied
            // too.
            for (int i = source.GetLowerBound(dimension); i <= source.GetUpperBound(dimension); i++)
            {
                indices[dimension] = i;
                if (dimension + 1 < source.Rank)
                    CopyArrayItems(source, target, dimension + 1, indices, copies);
                else
                    target.SetValue(CopyObject(source.GetValue(indices), copies), indices);
            }
        }

        private static bool IsShared(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type.IsPointer
                || type == typeof(IntPtr) || type == typeof(UIntPtr) || typeof(Type).IsAssignableFrom(type)
                || typeof(MemberInfo).IsAssignableFrom(type);
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
