/// <summary>
/// Event payload holding the previous and new value of a change, typed by T.
/// </summary>
public class ValueChangedArgs<T> : GameEventArgs
{
    public T Old
    {
        get;
        set;
    }

    public T New
    {
        get;
        set;
    }
}
