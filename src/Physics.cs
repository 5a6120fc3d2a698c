/*
 * Tests overlaps between world rectangles, where a rectangle's Y is its top edge and it reaches
 * Height downward, and turns each overlap into messages sent straight to the objects. Each check
 * walks one of the level's lists against one object. Only the player gets the enemy, item, tail
 * and eating checks, while the environment and projectile checks apply to any object. Most
 * contacts send a message each way so both sides can react.
 */
using System;
using Microsoft.Xna.Framework;

namespace tailcat
{
    static class Physics
    {
        /// <summary>
        /// Edges that only touch count as overlap, because every test rejects only on strict
        /// inequality. For example, a at Y 100 with height 50 spans 50 to 100, so it overlaps b at
        /// Y 50.
        /// </summary>
        public static bool Intersects(Rectangle a, Rectangle b)
        {
            if (a.Right < b.Left) return false;
            if (a.Left > b.Right) return false;
            if (a.Y < b.Y - b.Height) return false;
            if (a.Y - a.Height > b.Y) return false;

            //If we don't fail his conditions, it means we're intersecting!
            return true;
        }

        /// <summary>
        /// A point test with every edge inclusive, using the same top-down vertical rule.
        /// </summary>
        public static bool Intersects(int x, int y, Rectangle a)
        {
            if (x < a.Left || x > a.Right) return false;
            if (y < a.Y - a.Height || y > a.Y) return false;
            return true;
        }

        /// <summary>
        /// This function performs the difficult logic of colliding with an enemy. Meaning that if the 
        /// enemy runs into something and the MC is on top of it, the MC does not die. 
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="camera"></param>
        /// <param name="level"></param>
        public static void checkCollisionsWithEnemy(GameObject obj, Camera camera, Level level)
        {
            Rectangle hitbox;
            Player player;
            foreach (GameObject e in level.Enemies)
            {
                // An object is never tested against itself, and nothing is sent unless obj is the
                // player.
                if (obj != e)
                {
                    hitbox = e.getRelHitBox();
                    if (obj is Player)
                    {
                        player = ((Player)obj);
                        if (Physics.Intersects(obj.getRelHitBox(), hitbox))
                        {
                            Message.sendMessage(MessageID.TOUCHING_ENEMY, null, e, obj);
                            Message.sendMessage(MessageID.TOUCHING_PLAYER, null, obj, e);
                        }
                        // The eating range is checked against every enemy whatever the player's
                        // move state. Items below also require EATMODE.
                        if (Physics.Intersects(player.getEat().getRelHitBox(), hitbox)){ //player may "eat" whatever he wants.
                            Message.sendMessage(MessageID.IN_SUCK_RANGE, null, e, obj);
                            Message.sendMessage(MessageID.IN_SUCK_RANGE, null, obj, e);
                        }
                        if (Physics.Intersects(player.tail.Tip, hitbox))
                        {
                            // The data flag is true only while the tail is moving, so a still tail
                            // touching an enemy sends false.
                            Message.sendMessage(MessageID.TOUCHING_TAIL, !player.tail.Stationary, player, e);  //hurts enemy ONLY when swinging
                        }
                    }
                }
            }
        }

        public static void checkEnvironmentCollisions(GameObject obj, Camera camera, Level level)
        {

            Rectangle hitBox, envHitBox;
            Tail tail;
            foreach (GameObject e in level.Environment)
            {
                hitBox = obj.getRelHitBox();
                envHitBox = e.getRelHitBox();
                // Both sides must have collision switched on, or the overlap is ignored.
                if (Physics.Intersects(hitBox, envHitBox) && obj.isCollisionOn() && e.isCollisionOn())
                {
                    Message.sendMessage(MessageID.TOUCHING_ENVIRONMENT, null, e, obj);
                }
                if (obj is Player)
                {
                    tail = ((Player)obj).tail;
                    // The tail tip gets its own environment message, which carries whether the
                    // tail is swinging. The same two collision flags decide whether it is sent.
                    if (Physics.Intersects(tail.tip.getRelHitBox(), envHitBox) && obj.isCollisionOn() && e.isCollisionOn())
                    {
                        Message.sendMessage(MessageID.TOUCHING_ENVIRONMENT, !tail.Stationary, e, tail.tip); //message true if tail swinging
                    }
                }
            }
        }

        public static void checkItemCollisions(GameObject obj, Camera camera, Level level)
        {
            Rectangle hitbox, itemHitbox;
            Player player;
            foreach (GameObject e in level.Items)
            {
                hitbox = obj.getRelHitBox();
                itemHitbox = e.getRelHitBox();

                if (obj is Player)
                {
                    player = (Player)obj;
                    // Only Endpoint items send the plain touch pair. Other items react through the
                    // text box, eating and tail checks below.
                    if (e is Endpoint && Physics.Intersects(hitbox, itemHitbox))
                    {
                        Message.sendMessage(MessageID.TOUCHING_ITEM, null, e, obj);
                        Message.sendMessage(MessageID.TOUCHING_PLAYER, null, obj, e);
                    }
                    // An open text box closes once neither the body nor the tail tip touches it.
                    // Otherwise, open or not, touching it sends TOUCHING_TEXTBOX every step.
                    if (e is TextBox)
                    {
                        //close the textbox when it is open and the player walks away
                        if (((TextBox)e).isOpen && !Physics.Intersects(hitbox, itemHitbox) && !Physics.Intersects(player.tail.Tip, itemHitbox))
                        {
                            ((TextBox)e).isOpen = false;
                            ((TextBox)e).state = TextBox.CHARSTATE.CLOSED;
                        }
                        else if (Physics.Intersects(hitbox, itemHitbox) || Physics.Intersects(player.tail.Tip, itemHitbox))
                        {
                            Message.sendMessage(MessageID.TOUCHING_TEXTBOX, null, e, obj);
                        }
                    }
                    // Items are pulled in only while the player is in EATMODE.
                    if (Physics.Intersects(player.getEat().getRelHitBox(), itemHitbox) && player.getMState() == Player.MOVESTATE.EATMODE){
                        Message.sendMessage(MessageID.IN_SUCK_RANGE, null, e, obj);
                        Message.sendMessage(MessageID.IN_SUCK_RANGE, null, obj, e);
                    }
                    if (Physics.Intersects(player.tail.Tip, itemHitbox))
                    {
                        Message.sendMessage(MessageID.TOUCHING_TAIL, !player.tail.Stationary, obj, e);  //hurts enemy ONLY when swinging
                    }
                }
            }
        }

        public static void checkProjectileCollisions(GameObject obj, Camera camera, Level level)
        {
            Rectangle hitbox, projHitbox;
            // Projectiles come from the static Level.m_projectiles list, and any overlap notifies
            // both objects.
            foreach (GameObject e in Level.m_projectiles)
            {
                hitbox = obj.getRelHitBox();
                projHitbox = e.getRelHitBox();
                if (Physics.Intersects(hitbox, projHitbox))
                {
                    Message.sendMessage(MessageID.TOUCHING_PROJECTILE, null, e, obj);
                    Message.sendMessage(MessageID.TOUCHING_PROJECTILE, null, obj, e);
                }
            }
        }
    }

}
