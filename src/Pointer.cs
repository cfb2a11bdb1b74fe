/*
 * Bundles a getter delegate and a setter delegate into an object whose Value reads and writes
 * through them, so a variable can be handed around by reference. The implicit conversion to T
 * reads the current value.
 */
using System;

public static class Pointer
{

    public static Pointer<T> Create<T>(Func<T> read, Action<T> assign)
    {
        return new Pointer<T>(read, assign);
    }
 
}

public class Pointer<T>
{
    protected Func<T> getter;
    protected Action<T> setter;
    
    public Pointer(Func<T> getter, Action<T> setter)
    {
        this.getter = getter;
        this.setter = setter;
    }
    
    public T Value
    {
        get
        {
            return getter();
        }
        set
        {
            setter(value);
        }
    }

    public static implicit operator T(Pointer<T> accessor)
    {
        return accessor.Value;
    }
}
