using System;

namespace DRAREREX.Misc
{
	/// <summary>
	/// Описывает класс аргумента, включающий в себя некоторый объект типа Т.
	/// </summary>
	/// <typeparam name="T">Тип.</typeparam>
	public class ContainingEventArgs<T> : EventArgs
	{
		#region Conctructors / Destructors

		public ContainingEventArgs(T data)
		{
			// Data is set only here; the private setter keeps it fixed after construction.
			Data = data;
		}

		#endregion

		#region Properties

		public T Data
		{
			get; private set;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Строковое представление объекта.
		/// </summary>
		/// <returns>Содержимое объекта в виде сроки.</returns>
		public override string ToString()
		{
			// Null data gives an empty string.
			return Data == null ? string.Empty : Data.ToString();
		}

		#endregion
	}
}
