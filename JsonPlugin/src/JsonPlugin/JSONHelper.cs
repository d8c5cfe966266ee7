using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Reflection;

namespace JsonPlugin
{
	/// <summary>
	/// Описывает вспомогательные методы для конвертирования в Json.
	/// </summary>
	public static class JSONHelper
	{
		/// <summary>
		/// Конвертирует объект типа T в Json.
		/// </summary>
		/// <param name="obj">Объект.</param>
		/// <returns>Строка состоящая из пар "метка" : "значение".</returns>
		public static String ToJson(this Object obj)
		{
			var serializer = new JavaScriptSerializer();
			// A new serializer is created per call, so converter registration does not leak
			// between calls.
			serializer.RegisterConverters(new[] { new NullPropertiesConverter() });
			return serializer.Serialize(obj);
		}

		/// <summary>
		/// Конвертация объецта из строки json.
		/// </summary>
		/// <typeparam name="T">Тип выходного объекта.</typeparam>
		/// <param name="input">Входная строка.</param>
		/// <returns>Объект типа T.</returns>
		public static T FromJson<T>(this String input)
		{
			var serializer = new JavaScriptSerializer();
			// A malformed input or a shape not matching T throws from here.
			return serializer.Deserialize<T>(input);
		}

		/// <summary>
		/// Convert the strict-requested types.
		/// </summary>
		private class NullPropertiesConverter : JavaScriptConverter
		{
			/// <summary>
			/// Disable deserialization.
			/// </summary>
			/// <param name="dictionary">Input dictionary.</param>
			/// <param name="type">Type.</param>
			/// <param name="serializer">Serializer object.</param>
			/// <returns>Generic object.</returns>
			public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
			{
				// Deserialization of these types through this converter is refused; FromJson does
				// not register it.
				throw new NotSupportedException();
			}

			/// <summary>
			/// Serialize an object into Json dictionary.
			/// </summary>
			/// <param name="obj">Source object.</param>
			/// <param name="serializer">Serializer object.</param>
			/// <returns>Resultant dictionary.</returns>
			public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
			{
				Dictionary<string, object> result = new Dictionary<string, object>();
				// Every public instance property is read, so a getter that throws makes the whole
				// serialization fail.
				foreach (PropertyInfo prop in obj.GetType().GetProperties())
				{
					// Properties marked ScriptIgnore, including inherited markings, are left out.
					bool ignore = prop.IsDefined(typeof(ScriptIgnoreAttribute), true);
					object value = prop.GetValue(obj, BindingFlags.Public, null, null, null);
					// Null-valued properties are omitted instead of written as JSON null.
					if (value != null && !ignore)
					{
						result.Add(prop.Name, value);
					}
				}

				return result;
			}

			/// <summary>
			/// Disable enumeration of all objects.
			/// </summary>
			public override IEnumerable<Type> SupportedTypes
			{
				// The converter is registered for every type in this assembly, so only those types
				// go through the null-skipping path.
				get { return this.GetType().Assembly.GetTypes(); }
			}
		}
	}
}
