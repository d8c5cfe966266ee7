namespace DRAREREX.Misc
{
    /// <summary>Событие, определяющее входной аргумент как объект типпа <b>T</b></summary>
    /// <typeparam name="T">Тип входного объекта</typeparam>
    /// <param name="sender">Отправитель события</param>
    /// <param name="e">Входной объект</param>
    public delegate void ContainingEventHandler<T>(object sender, ContainingEventArgs<T> e);
}
