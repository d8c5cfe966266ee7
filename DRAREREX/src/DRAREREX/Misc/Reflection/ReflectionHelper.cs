/*
 * Small reflection helpers over fields, properties, attributes and delegates. GetPropertyName
 * turns a member lambda into its name for the binding and change-notification helpers. The by-name
 * property accessors share getPropertyInfo, which sees only public properties and throws when the
 * name is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace DRAREREX.Misc.Reflection {
  // ReSharper disable once InconsistentNaming
  public static class ReflectionHelper {

    #region FindFieldValues

    /// <summary>
    /// Instance members of any visibility; used by FindFieldValues and by the FindProperties
    /// overload that takes no flags.
    /// </summary>
    public const BindingFlags DEFAULT_BINDING_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static IEnumerable<T> FindFieldValues<T>(this object objContainer) {
      var list = new List<T>();
      if(objContainer != null) {
        foreach(var fieldInfo in objContainer.GetType().GetFields(DEFAULT_BINDING_FLAGS)) {
          // This matches on the declared field type. When T is string, a field typed object is
          // skipped even if it holds a string, and a string field holding null adds null.
          if(typeof(T).IsAssignableFrom(fieldInfo.FieldType)) {
            list.Add((T)fieldInfo.GetValue(objContainer));
          }
        }
      }
      return list;
    }
    #endregion

    public static List<PropertyInfo> FindProperties<TAttribute>(this Type type, BindingFlags flags) {
      ParameterHelper.CheckNull(type);
      var all = new List<PropertyInfo>(type.GetProperties(flags));
      return all.FindAll(prop => Attribute.GetCustomAttribute(prop, typeof(TAttribute)) != null);
    }

    public static List<PropertyInfo> FindProperties<TAttribute>(this Type type) {
      return FindProperties<TAttribute>(type, DEFAULT_BINDING_FLAGS);
    }

    public static TAttribute GetAttribute<TAttribute>(this MemberInfo info) where TAttribute : Attribute {
      ParameterHelper.CheckNull(info);
      try {
        // Any exception here, such as several matching attributes, is traced and returns null, the
        // same as an absent attribute.
        return Attribute.GetCustomAttribute(info, typeof(TAttribute)) as TAttribute;
      }
      catch(Exception ex) {
        ExceptionHelper.Trace(ex);
      }
      return null;
    }

    public static T CreateDelegate<T>(this Type type, string method, BindingFlags flags) where T : class {
      ParameterHelper.CheckNull(type);
      ParameterHelper.CheckString(method);
      // No target object is passed, so the delegate is bound to the method itself. The method must
      // exist under the given flags and fit T's signature.
      return Delegate.CreateDelegate(typeof(T), type.GetMethod(method, flags)) as T;
    }

    // http://codereview.stackexchange.com/questions/53129/lambda-expression-requestheaderhelper-getproperty-method

    public static string GetPropertyName<TResult>(Expression<Func<TResult>> propertyExpression) {
      return GetPropertyName((LambdaExpression)propertyExpression);
    }

    public static string GetPropertyName<T, TResult>(Expression<Func<T, TResult>> propertyExpression) {
      return GetPropertyName((LambdaExpression)propertyExpression);
    }

    public static string GetPropertyName(LambdaExpression propertyExpression) {
      ParameterHelper.CheckNull(propertyExpression);
      // The body must be a member access. () => obj.Name gives "Name" and () => obj.Address.City
      // gives "City", while a call such as () => obj.GetName() throws ArgumentException naming the
      // expression node type.
      var memberExpression = propertyExpression.Body as MemberExpression;
      if(memberExpression == null) {
        throw new ArgumentException(propertyExpression.Body.GetType().ToString());
      }
      return memberExpression.Member.Name;
    }

    private static PropertyInfo getPropertyInfo(object obj, string propertyName) {
      ParameterHelper.CheckNull(obj);
      ParameterHelper.CheckString(propertyName);
      // Only public properties are found; a missing one throws ArgumentException carrying its
      // name.
      var result = obj.GetType().GetProperty(propertyName);
      if(result == null) {
        throw new ArgumentException(propertyName);
      }
      return result;
    }

    public static object GetPropertyValue(object obj, string propertyName) {
      return getPropertyInfo(obj, propertyName).GetValue(obj, null);
    }

    public static void SetPropertyValue(object obj, string propertyName, object propertyValue) {
      getPropertyInfo(obj, propertyName).SetValue(obj, propertyValue, null);
    }
      
    public static Type GetPropertyType(object obj, string propertyName) {
      return getPropertyInfo(obj, propertyName).PropertyType;
    }

    /// <summary>
    /// if type is value type returns its default value, returns null in another case
    /// </summary>
    public static object GetDefaultValue(Type type) {
      ParameterHelper.CheckNull(type);
      // For a value type, Activator gives its boxed zero value, such as 0 for int or false for
      // bool.
      return !type.IsValueType ? null : Activator.CreateInstance(type);
    }
  }
}
