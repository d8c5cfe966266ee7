/*
 * Adds Windows Forms data bindings where the data member, and optionally the control property, is
 * named by a lambda such as () => model.Name instead of a string. The overload that takes two
 * expressions resolves the control property name and forwards to the string overload. That
 * overload resolves the data member and adds the binding to the control.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using DRAREREX.Misc.Reflection;

namespace DRAREREX.Misc {
  public static class BindingHelper {
    public static void BindToProperty<T>
      (Control destinationControl, 
      string propertyName, 
      object dataSource,
      Expression<Func<T>> dataMemberExpression,
      bool formattingEnabled = false,
      DataSourceUpdateMode updateMode = DataSourceUpdateMode.OnPropertyChanged) {
      ParameterHelper.CheckNull(destinationControl);
      ParameterHelper.CheckNull(propertyName);
      ParameterHelper.CheckNull(dataSource);
      ParameterHelper.CheckNull(dataMemberExpression);
      // Takes the name of the last member access, so () => model.Name yields "Name".
      var dataMember = ReflectionHelper.GetPropertyName(dataMemberExpression);
      destinationControl.DataBindings.Add(propertyName, dataSource, dataMember, formattingEnabled, updateMode);
    }

    public static void BindToProperty<TDst, TSrc>
      (Control destinationControl,
      Expression<Func<TDst>> propertyExpression,
      object dataSource,
      Expression<Func<TSrc>> dataMemberExpression,
      bool formattingEnabled = false,
      DataSourceUpdateMode updateMode = DataSourceUpdateMode.OnPropertyChanged) {
      ParameterHelper.CheckNull(propertyExpression);
      var propertyName = ReflectionHelper.GetPropertyName(propertyExpression);
      BindToProperty(destinationControl, propertyName, dataSource, dataMemberExpression, formattingEnabled, updateMode);
    }
  }
}
