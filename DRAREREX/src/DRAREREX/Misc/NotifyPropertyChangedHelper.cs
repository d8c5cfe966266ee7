/*
 * Raises PropertyChanged only when a value really changes, comparing with
 * EqualityComparer<T>.Default and taking the event name from a lambda such as () => Name. SetField
 * also stores the new value into the caller's backing field before raising the event. NotifyField
 * is for callers that have already stored the value. Both return whether a change was found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using DRAREREX.Misc.Reflection;

namespace DRAREREX.Misc {
  /// <summary>
  /// usefull class for storing data source property value and rising PropertyChangedEvent
  /// </summary>
  public static class NotifyPropertyChangedHelper {
    public static bool SetField<T>(ref T field, T value, PropertyChangedEventHandler propertyChanged, object sender, Expression<Func<T>> propertyExpression) {
      ParameterHelper.CheckNull(sender);
      ParameterHelper.CheckNull(propertyExpression);
      bool changed = isFieldChanged(field, value);
      if(changed) {
        // The field is assigned before the event, so handlers that read the property already see
        // the new value.
        field = value;
        raisePropertyChanged(propertyChanged, sender, propertyExpression);
      }
      return changed;
    }

    public static bool NotifyField<T>(T oldValue, T newValue, PropertyChangedEventHandler propertyChanged, object sender, Expression<Func<T>> propertyExpression) {
      ParameterHelper.CheckNull(sender);
      ParameterHelper.CheckNull(propertyExpression);
      bool changed = isFieldChanged(oldValue, newValue);
      if(changed) {
        raisePropertyChanged(propertyChanged, sender, propertyExpression);
      }
      return changed;
    }

    private static bool isFieldChanged<T>(T oldValue, T newValue) {
      return !EqualityComparer<T>.Default.Equals(oldValue, newValue);
    }

    private static void raisePropertyChanged<T>(PropertyChangedEventHandler propertyChanged, object sender, Expression<Func<T>> propertyExpression) {
      ParameterHelper.CheckNull(sender);
      ParameterHelper.CheckNull(propertyExpression);
      // With no subscribers, nothing is raised and the property name is not resolved.
      if(propertyChanged != null) {
        var propertyName = ReflectionHelper.GetPropertyName(propertyExpression);
        propertyChanged(sender, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
