using Microsoft.Xna.Framework;

namespace tailcat {
    public enum MessageID {  TOUCHING_PLAYER, TOUCHING_ENEMY, TOUCHING_SCENERY, TOUCHING_ENVIRONMENT, TOUCHING_ITEM, IN_SUCK_RANGE, TOUCHING_TEXTBOX, TOUCHING_TAIL, ENEMY_EATEN, TOUCHING_PROJECTILE}

    public interface MessageListener {
        void handleMessage(Message message);
    }
}
