/*
 * Stores typed values by string key in the logical call context, which flows with the logical
 * call.
 */
using System.Runtime.Remoting.Messaging;

public class ContextHolder<T> {
    public T this[string key] {
        get {
            object val;
            
            val = CallContext.LogicalGetData(key);

            // A missing key, a null value or a value of another type all give default(T).
            if (!(val is T)) {
                return default(T);
            }

            return (T)val;
        }
        set {
            CallContext.LogicalSetData(key, value);
        }
    }
}
