using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Finds classes by reflection, for registries that are filled from the classes themselves, such
/// as WorldObjectData's map from WorldObjectType to data class.
/// </summary>
public static class ReflectionHelper
{
    #region Public methods

    /// <summary>
    /// Every class of the loaded assemblies that derives from T, directly or not; T itself is not
    /// included. Abstract classes are included only when includeAbstract is set.
    /// </summary>
    public static List<Type> GetAllSubclassOf<T>(bool includeAbstract)
    {
        List<Type> result = new List<Type>();
        Type baseType = typeof(T);
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            foreach (Type type in GetTypes(assembly))
            {
                if (type != null && type.IsClass && type.IsSubclassOf(baseType) && (includeAbstract || !type.IsAbstract))
                {
                    result.Add(type);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Maps each class to its attribute of type TAttribute (the first one when there are several).
    /// inherit also looks at the attributes of base classes; includeWithoutAttribute maps a class
    /// without one to null instead of leaving it out.
    /// </summary>
    public static Dictionary<Type, TAttribute> MapClassToAttributes<TAttribute>(List<Type> types, bool inherit, bool includeWithoutAttribute) where TAttribute : Attribute
    {
        Dictionary<Type, TAttribute> result = new Dictionary<Type, TAttribute>();
        foreach (Type type in types)
        {
            object[] attributes = type.GetCustomAttributes(typeof(TAttribute), inherit);
            if (attributes.Length > 0)
            {
                result[type] = (TAttribute)attributes[0];
            }
            else if (includeWithoutAttribute)
            {
                result[type] = null;
            }
        }
        return result;
    }

    #endregion Public methods

    #region Private methods

    /// <summary>
    /// The types that load; an assembly with missing dependencies still gives the rest.
    /// </summary>
    private static Type[] GetTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException e)
        {
            return e.Types;
        }
    }

    #endregion Private methods
}
