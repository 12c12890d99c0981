using System.Collections.Generic;

/// <summary>
/// Keeps released objects for reuse. Pop hands out a pooled object, or a new one from
/// CreateElement when the pool is empty; Push takes one back. Subclasses hide and show the
/// objects in AfterPush and BeforePop.
/// </summary>
public abstract class Pool<T>
{
    #region Fields

    private readonly Stack<T> elements = new Stack<T>();

    #endregion Fields

    #region Public methods

    public T Pop()
    {
        T element = elements.Count > 0 ? elements.Pop() : CreateElement();
        BeforePop(element);
        return element;
    }

    public void Push(T element)
    {
        elements.Push(element);
        AfterPush(element);
    }

    #endregion Public methods

    #region Protected methods

    protected abstract T CreateElement();

    protected virtual void AfterPush(T element)
    {
    }

    protected virtual void BeforePop(T element)
    {
    }

    #endregion Protected methods
}
