/*
 * Defines a collectible fruit that waits in place, drops when hit by the tail, and is pulled to
 * the player and eaten while in suck range. Each update drains its messages into local flags, ends
 * a fall on platform contact, moves a falling fruit down 3 units, and advances a MovePath toward
 * the player. When the path finishes, the fruit is marked eaten and sends ENEMY_EATEN to the
 * player.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace tailcat
{
    public class Fruit : GameObject
    {
        private enum ITEMSTATE { STAY, FALL, EATEN}
        public enum TYPE {PLAPPLE, PLEACH, PLANANA, PLUEBERRY }
        private Texture2D sprite;
        private Animation animation;
        private TYPE type;
        private Boolean inSuckRange;
        /// <summary>
        /// Created on the first update in suck range and cleared once the fruit is eaten.
        /// </summary>
        private MovePath m_eatPath;
        private Player m_player;
        private ITEMSTATE state;

        public Fruit(TYPE fruittype, Player p, Int32 startX, Int32 startY, Int32 sizeX, Int32 sizeY, String name, String fileName) : base(startX, startY, sizeX, sizeY, name, fileName)
        {
            type = fruittype;
            state = ITEMSTATE.STAY;
            m_player = p;
        }
        public Fruit(TYPE fruittype, Player p, Int32 startX, Int32 startY, Int32 sizeX, Int32 sizeY, String name, String fileName, Int32 collx, Int32 colly, Int32 collsizeX, Int32 collsizeY) : base(startX, startY, sizeX, sizeY, name, fileName, collx, colly, collsizeX, collsizeY)
        {
            type = fruittype;
            m_player = p;
            state = ITEMSTATE.STAY;
        }

        /// <summary>
        /// Leaves type and state at their enum defaults, PLAPPLE and STAY, and position and size at
        /// zero.
        /// </summary>
        public Fruit(Player p, String name, String fileName) : base(0, 0, 0, 0, name, fileName)
        {
            m_player = p;
        }
        public Boolean isEaten()
        {
            return state == ITEMSTATE.EATEN;
        }
        public override void update(GameTime gt)
        {
            Boolean onPlatform = false;
            // Both flags are rebuilt from this call's messages only, so a fruit out of range in
            // this batch does not advance its eat path.
            inSuckRange = false;
            while(getMessages().Count > 0)
            {
                Message msg = getMessages()[0];
                getMessages().RemoveAt(0);
                if (msg != null)
                {
                    switch (msg.Id)
                    {
                        case MessageID.TOUCHING_TAIL: state = ITEMSTATE.FALL;
                            break;
                        case MessageID.TOUCHING_ENVIRONMENT:
                            // Any environment contact counts as ground. A tail hit and a contact
                            // in the same batch end in STAY, because the contact check runs after
                            // the loop.
                            onPlatform = true;
                            break;
                        case MessageID.IN_SUCK_RANGE: inSuckRange = true;
                            break;
                        default:
                            break;
                    }
                }
            }

            if (onPlatform)
            {
                if(state != ITEMSTATE.EATEN)
                {
                    state = ITEMSTATE.STAY;
                }
            }

            if (state == ITEMSTATE.FALL)
            {
                PosY -= 3;
            }

            // Unlike Enemy, there is no shared lock and no check of the player's eat mode, so
            // every fruit in range advances its own path.
            if (inSuckRange)
            {
                if (m_eatPath == null)
                {
                    m_eatPath = new MovePath(m_player, this);
                }
                if (m_eatPath.isDone())
                {
                    state = ITEMSTATE.EATEN;
                    m_player.setMState(Player.MOVESTATE.EATFINISH);
                    m_eatPath = null;
                    Message.sendMessage(MessageID.ENEMY_EATEN, null, this, m_player);
                }
                else
                {
                    m_eatPath.update();
                }
            }
        }

        /// <summary>
        /// PLUEBERRY is the only type that reaches the default branch.
        /// </summary>
        public override void loadSprites(ImageStore img)
        {
            switch (type)
            {
                case TYPE.PLANANA:
                    animation = img.getAnimation(animID.PLANANA);
                    break;
                case TYPE.PLAPPLE:
                    animation = img.getAnimation(animID.PLAPPLE);
                    break;
                case TYPE.PLEACH:
                    animation = img.getAnimation(animID.PLEACH);
                    break;
                default:
                    animation = img.getAnimation(animID.PLUEBERRY);
                    break;
            }
        }

        public override void draw(SpriteBatch sb, Camera camera, GameTime gt)
        {
            animation.Draw(sb, isFacingRight(), camera.GetCamTranslation(getDrawX(), getDrawY(), getDrawWidth(), getDrawHeight()));
            animation.Update(gt);
        }
    }
}
