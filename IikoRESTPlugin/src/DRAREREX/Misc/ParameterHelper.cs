using System;

namespace DRAREREX.Misc
{
	/// <summary>
	/// Вспомогательный класс для проверки параметров
	/// </summary>
	public static class ParameterHelper
	{
		/// <summary>
		/// Проверить объект на null, иначе - исключение ArgumentNullException
		/// </summary>
		/// <typeparam name="T">Класс проверяемого объекта</typeparam>
		/// <param name="entity">Проверяемый объект</param>
		/// <returns>Проверяемый объект</returns>
		public static T CheckNull<T>( T entity )
		{
			// The type's full name stands in for the parameter name in the thrown exception.
			return CheckNull(entity, typeof(T).FullName);
		}

		/// <summary>
		/// Проверить объект на null, иначе - исключение ArgumentNullException
		/// </summary>
		/// <typeparam name="T">Класс проверяемого объекта</typeparam>
		/// <param name="entity">Проверяемый объект</param>
		/// <param name="name">Имя объекта</param>
		/// <returns>Проверяемый объект</returns>
		public static T CheckNull<T>( T entity, string name )
		{
			// For a value type T this comparison is never true, so only references and nullables
			// can throw.
			if( entity == null )
				throw new ArgumentNullException(name);
			return entity;
		}
		
		/// <summary>
		/// Проверить строку на равенство ее null-у или длине 0, генерировать
		/// исключение ArgumentNullException.
		/// </summary>
		/// <param name="value">Проверяемая строка</param>
		/// <returns>Входная строка</returns>
		public static string CheckString( string value )
		{
			// An empty string is rejected like null, and the exception carries no parameter name.
			if( String.IsNullOrEmpty(value) )
				throw new ArgumentNullException();
			return value;
		}
		
		/// <summary>
		/// Проверить, что целочисленное значение попадает в заданный интервал
		/// [min, max), в сулчае неудачи сгенерировать
		/// исключение ArgumentOutOfRangeException
		/// </summary>
		/// <param name="value">Проверяемое значение</param>
		/// <param name="min">Нижняя граница интервала</param>
		/// <param name="max">Верхняя граница интервала</param>
		/// <returns>Входное значение</returns>
		public static int CheckInt( int value, int min, int max )
		{
			// The upper bound is exclusive: CheckInt(5, 0, 5) throws, CheckInt(4, 0, 5) returns 4.
			if( value < min || value >= max )
				throw new ArgumentOutOfRangeException();
			return value;
		}
		
		/// <summary>
		/// Проверить, что целочисленное значение положительноe и меньше
		/// заданного параметра [0, max), в случае неудачи
		/// исключение ArgumentOutOfRangeException
		/// </summary>
		/// <param name="value">Проверяемое значение</param>
		/// <param name="max">Верхняя граница интервала</param>
		/// <returns>Входное значение</returns>
		public static int CheckInt( int value, int max )
		{
			return CheckInt(value, 0, max);
		}

		/// <summary>
		/// Ограничить величину из заданного интервала [min, max]
		/// </summary>
		/// <typeparam name="T">Тип проверяемого значения</typeparam>
		/// <param name="value">Значение, которое проверяется</param>
		/// <param name="min">Нижняя граница</param>
		/// <param name="max">Верхняя граница</param>
		/// <returns>min, если проверяемое значение меньше нижней границы,
		/// max, если большей верхней границы, и само проверяемое значение в противном случае</returns>
		public static T Limit<T>( T value, T min, T max ) where T : IComparable<T>
		{
			// Bounds are inclusive and min is tested first, so if min exceeds max the result is
			// min for low values and max otherwise.
			if( value.CompareTo(min) < 0 )
				return min;
			return ( value.CompareTo(max) > 0 ) ? max : value;
		}
	}
}
