/// <summary>
/// Serializable message that stores its kind in the short field t and exposes it through Type.
/// </summary>
[System.Serializable]
public class Message {
    public short t; // internally store "Type"
    
    public Messages Type {
        get {
            // The cast does not check that t matches a defined Messages value.
            return (Messages) t;
        }
        set {
            t = (short) value;
        }
    }

    public Message() {
        
    }

    public Message(Messages type) {
        Type = type;
    }
}
