/*
 * Detaches every subscriber from an object's events by walking its class and each base class and
 * setting the backing delegate fields to null.
 */
using System;
using System.Reflection;

namespace SELVEVIK.Common
{
    public static class Utilities
    {
        /// <summary>
        /// Removes every handler from the events of the object by clearing its delegate fields.
        /// </summary>
        public static void UnsubscribeAllEventHandlers(object obj)
        {
            for (var type = obj.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // A field is cleared only when its type is a delegate and the same level
                    // declares an event with the same name, which is how a field-like event stores
                    // its handlers.
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && type.GetEvent(field.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) != null)
                    {
                        field.SetValue(obj, null);
                    }
                }
            }
        }
    }
}
