/*
 * Declares the single callback for objects that receive a Message.
 */
using Microsoft.Xna.Framework;

namespace tailcat {
    public interface MessageListener {
        void handleMessage(Message message);
    }
}
