/// <summary>
/// Holds an optional value with an explicit empty flag, so a stored null or zero still counts as
/// set; Empty clears both.
/// </summary>
public class GenericHolder<T> {
    // CONSTRUCTOR

    public GenericHolder() {
        Empty();
    }

    // PROPERTIES

    public T Value { get; private set; }
    public bool IsEmpty {
        get;
        private set;
    }

    // METHODS

    public void SetValue(T value) {
        Value = value;
        IsEmpty = false;
    }

    public void Empty() {
        IsEmpty = true;
        Value = default(T);
    }
}
