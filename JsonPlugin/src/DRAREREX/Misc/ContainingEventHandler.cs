namespace DRAREREX.Misc
{
	/// <summary>
	/// Event handler receiving an argument that contains an object of type T.
	/// </summary>
	/// <typeparam name="T">The contained type.</typeparam>
	/// <param name="sender">Sender reference.</param>
	/// <param name="e">Event arguments.</param>
	public delegate void ContainingEventHandler<T>(object sender, ContainingEventArgs<T> e);
}
