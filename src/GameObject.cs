/*
 * Holds the state every game object shares: a draw box, a collision box placed relative to it,
 * flags for collision, gravity, visibility and facing, and a queue of incoming messages.
 * handleMessage only appends to the queue; the owner drains it later, as Player.parseMessages
 * does. Subclasses supply update, draw and loadSprites. PosX, PosY, SizeX and SizeY describe the
 * collision box, while the getDraw accessors describe the draw box.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace tailcat
{
    /// <summary>
    /// The GameObject class is the base class for ALL non-static entities in our game.
    /// Any physical object must contain a position and scale, and its dimensions make
    /// up its bounding box. Becuase of this, any entity can recieve a message, which
    /// sorts out required collision. We also have a Name property, in order to inspect
    /// the level file and tell what each game object should turn out to be.
    /// </summary>

    public abstract class GameObject : MessageListener
    {
        #region variables
        /// <summary>
        /// Derived from the name's hash, so objects with equal names share an Id; the Name setter
        /// keeps it in step.
        /// </summary>
        private int m_id;

        private string m_name;
        private string m_fileName;
       
        /// <summary>
        /// Draw-box origin and size; m_posY is the top edge in a y-up world, since the collision
        /// maths in GameEntity takes PosY - SizeY as the bottom.
        /// </summary>
        protected float m_posX;
        protected float m_posY;
        protected float m_sizeX;
        protected float m_sizeY;

        /// <summary>
        /// Collision-box offset from the draw origin (x to the right, y downward from the top) and
        /// its size.
        /// </summary>
        protected float m_collisionX;
        protected float m_collisionY;
        protected float m_collisionSizeX;
        protected float m_collisionSizeY;

        private Point m_spawnPoint;

        private bool m_collisionOn = true;
        private bool m_facingRight = true;
        private bool m_gravityOn = true;
        private bool m_visibleOn = true;

        private List<Message> m_messages;

        public int hits;
        #endregion

        public GameObject(int startX, int startY, int sizeX, int sizeY, string name, string fileName)
        {
            m_posX = startX;
            m_posY = startY;
            m_sizeX = sizeX;
            m_sizeY = sizeY;
            m_name = name;
            // A null name throws here, since GetHashCode is called on it.
            m_id = m_name.GetHashCode();
            m_fileName = fileName;
            m_messages = new List<Message>();

            // Without explicit values the collision box equals the draw box.
            m_collisionX = 0;
            m_collisionY = 0;
            m_collisionSizeX = sizeX;
            m_collisionSizeY = sizeY;
        }

        public GameObject(int startX, int startY, int sizeX, int sizeY, string name, string fileName, int collx, int colly, int collsizeX, int collsizeY)
        {
            m_posX = startX;
            m_posY = startY;
            m_sizeX = sizeX;
            m_sizeY = sizeY;
            m_name = name;
            m_id = m_name.GetHashCode();
            m_fileName = fileName;
            m_messages = new List<Message>();

            m_collisionX = collx;
            m_collisionY = colly;
            m_collisionSizeX = collsizeX;
            m_collisionSizeY = collsizeY;
        }

        #region MessageListener stuff
        /// <summary>
        /// Only queues the message; nothing is resolved until the owner processes getMessages.
        /// </summary>
        public virtual void handleMessage(Message message)
        {
            m_messages.Add(message);
        }

        /// <summary>
        /// Get the hitbox of the game entity in GRID coordinates.
        /// </summary>
        public virtual Rectangle getRelHitBox()
        {
            // Uses the same position as PosX and PosY, truncated to whole units.
            return new Rectangle((int)(m_posX + m_collisionX), (int)(m_posY - m_collisionY), (int)m_collisionSizeX, (int)m_collisionSizeY);
        }

        /// <summary>
        /// Get the drawing box of the game entity.
        /// </summary>
        public virtual Rectangle getDrawBox()
        {
            return new Rectangle((int)m_posX, (int)m_posY, (int)m_sizeX, (int)m_sizeY);
        }

        #endregion

        #region Update/Draw
        public abstract void update(GameTime gt);
        public abstract void draw(SpriteBatch sb, Camera camera, GameTime gt);
        public abstract void loadSprites(ImageStore store);
        #endregion

        #region Collision getters/setters

        public void setGravityOn(bool gravityOn)
        {
            this.m_gravityOn = gravityOn;
        }

        public bool isGravityOn()
        {
            return m_gravityOn;
        }

        public void setCollisionOn(bool collisionOn)
        {
            this.m_collisionOn = collisionOn;
        }

        public bool isCollisionOn()
        {
            return m_collisionOn;
        }
        #endregion

        #region general getters/setters

        public void setFacingRight(bool facingRight)
        {
            this.m_facingRight = facingRight;
        }

        public bool isFacingRight()
        {
            return m_facingRight;
        }

        public void setVisible(bool visible)
        {
            this.m_visibleOn = visible;
        }

        public bool isVisible()
        {
            return m_visibleOn;
        }


        public List<Message> getMessages()
        {
            // Returns the live list, not a copy, so callers clearing or sorting it change this
            // object's queue.
            return m_messages;
        }

        public Point getSpawnPoint()
        {
            return m_spawnPoint;
        }

        public void setSpawnPoint(int posX, int posY)
        {
            m_spawnPoint = new Point(posX, posY);
        }
        #endregion

        #region Other stuff

        /// <summary>
        /// Sets the draw origin directly; the collision box follows because it is stored as an
        /// offset.
        /// </summary>
        public void setStartingPoint(float startX, float startY)
        {
            m_posX = startX;
            m_posY = startY;
        }

        /// <summary>
        /// Changes only the draw size; the collision size read through SizeX and SizeY is
        /// untouched.
        /// </summary>
        public void SetDrawSize(float width, float height)
        {
            m_sizeX = width;
            m_sizeY = height;
        }

        #endregion

        #region File/draw getters

        public string getFileName()
        {
            return m_fileName;
        }
        
        public float getDrawX()
        {
            return m_posX;
        }

        public float getDrawY()
        {
            return m_posY;
        }

        public float getDrawWidth()
        {
            return m_sizeX;
        }

        public float getDrawHeight()
        {
            return m_sizeY;
        }

        #endregion

        #region getters/setters
        /// <summary>
        /// Converts between draw origin and collision position: with m_posX 100 and offset 25, PosX
        /// reads 125, and setting PosX to 130 stores 105.
        /// </summary>
        public float PosX
        {
            get { return m_posX + m_collisionX; }
            set { m_posX = value - m_collisionX; }
        }

        /// <summary>
        /// The y offset is subtracted, so a larger offset puts the collision top lower: m_posY 200
        /// with offset 13 reads as 187.
        /// </summary>
        public float PosY
        {
            get { return m_posY - m_collisionY; }
            set { m_posY = value + m_collisionY; }
        }

        public float SizeX
        {
            get { return m_collisionSizeX; }
            set { m_collisionSizeX = value; }
        }

        public float SizeY
        {
            get { return m_collisionSizeY; }
            set { m_collisionSizeY = value; }
        }

        public int Id
        {
            get { return m_id; }
        }
        
        public string Name
        {
            get { return m_name; }
            set { m_name = value; m_id = m_name.GetHashCode(); }
        }
        #endregion
    }
}
