/*
 * Adds movement state to game objects (speed, velocity, jump velocity, gravity and a physics
 * state) and resolves their overlaps with platforms and blocks. Every contact is classified the
 * same way: the nearer horizontal edge gap is compared with the nearer vertical one, and the
 * smaller decides between a side hit and a top or bottom hit. The check methods only store a depth
 * in message.value for ordering, while the handle methods move the entity, zero its vertical speed
 * and set the ground state. Platforms only catch an entity landing from above; blocks stop it from
 * every side.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace tailcat
{
    public abstract class GameEntity : GameObject
    {
        /// <summary>
        /// Player adds velocity to position once per update and subtracts gravity on each airborne
        /// update, so these are per-frame amounts.
        /// </summary>
        public const int DEFAULT_SPEED = 12;
        public const float DEFAULT_GRAVITY = 3.0f;
        public const float DEFAULT_VEL_JUMP = 50.0f;
        private int m_speed;

        private float m_velX;
        private float m_velY;

        private float m_accelX;
        private float m_accelY;

        private float m_velJump;
        private float m_gravity;

        private PhysState m_physState;

        public GameEntity(int startX, int startY, int sizeX, int sizeY, string name, string fileName)
            : base(startX, startY, sizeX, sizeY, name, fileName)
        {
            m_speed = DEFAULT_SPEED;
            m_velJump = DEFAULT_VEL_JUMP;
            m_gravity = DEFAULT_GRAVITY;
            oldx = startX;
            oldy = startY;
            frameForce = Vector2.Zero;
        }

        public GameEntity(int startX, int startY, int sizeX, int sizeY, string name, string fileName,
            int collx, int colly, int collsizeX, int collsizeY)
            : base(startX, startY, sizeX, sizeY, name, fileName, collx, colly, collsizeX, collsizeY)
        {
            m_speed = DEFAULT_SPEED;
            m_velJump = DEFAULT_VEL_JUMP;
            m_gravity = DEFAULT_GRAVITY;
            
            oldx = startX;
            oldy = startY;
            frameForce = Vector2.Zero;
        }

        public float getGravity()
        {
            return m_gravity;
        }

        public void setGravity(float gravity)
        {
            this.m_gravity = gravity;
        }

        public float getVelJump()
        {
            return m_velJump;
        }

        public void setVelJump(float velJump)
        {
            this.m_velJump = velJump;
        }

        /// <summary>
        /// Measures how deep a platform contact is so SortCollision can order it, without moving
        /// anything. Only a landing from above while not rising writes message.value; side
        /// contacts, hits from below and upward motion leave the value as it was.
        /// </summary>
        protected void platformCheck(Message message)
        {
            Platform platform = (Platform)message.Sender;
            float xside = 0;
            float yside = 0;

            // Y grows upward: PosY is the top of the collision box and PosY - SizeY its bottom.
            // dx_r is this box's right edge minus the other's left, dx_l its left minus the
            // other's right, dy_t its bottom minus the other's top, dy_b its top minus the other's
            // bottom.
            float dx_r = this.PosX + this.SizeX - platform.PosX;
            float dx_l = this.PosX - (platform.PosX + platform.SizeX);
            float dy_t = this.PosY - this.SizeY - platform.PosY;
            float dy_b = this.PosY - (platform.PosY - platform.SizeY);

            if (System.Math.Abs(dx_r) < System.Math.Abs(dx_l))
                xside = dx_r;
            else
                xside = dx_l;

            if (System.Math.Abs(dy_t) < System.Math.Abs(dy_b))
                yside = dy_t;
            else
                yside = dy_b;

            // The axis whose nearer gap is smaller is taken as the contact side; a right-edge
            // overlap of 3 with a bottom overlap of 8 counts as a side hit.
            if (System.Math.Abs(xside) < System.Math.Abs(yside))
            {
                return;
            }
            else
            {
                if (yside < 0)
                {
                    if (VelY > 0)
                        return;
                    // Depth plus one, matching the extra unit platformCollisionHandle moves by:
                    // yside -5 stores 4.
                    message.value = System.Math.Abs(yside + 1);
                }
            }
        }

        /// <summary>
        /// Same depth measure for blocks, but every side counts: a side hit stores the horizontal
        /// gap plus one (dx_r 3 stores 4), and a vertical hit stores the vertical gap, one less
        /// when landing from above while not rising.
        /// </summary>
        protected void blockCheck(Message message)
        {
            Block block = (Block)message.Sender;
            float xside = 0;
            float yside = 0;

            float dx_r = this.PosX + this.SizeX - block.PosX;
            float dx_l = this.PosX - (block.PosX + block.SizeX);
            float dy_t = this.PosY - this.SizeY - block.PosY;
            float dy_b = this.PosY - (block.PosY - block.SizeY);

            if (System.Math.Abs(dx_r) < System.Math.Abs(dx_l))
                xside = dx_r;
            else
                xside = dx_l;

            if (System.Math.Abs(dy_t) < System.Math.Abs(dy_b))
                yside = dy_t;
            else
                yside = dy_b;

            if (System.Math.Abs(xside) < System.Math.Abs(yside))
            {
                if (xside > 0)
                {
                    xside += 1;
                }
                else
                {
                    xside -= 1;
                }
                message.value = System.Math.Abs(xside);
                return;
            }
            message.value = System.Math.Abs(yside);
            if (yside < 0)
            {
                if (VelY > 0)
                    return;
                message.value -= 1;
            }
        }

        protected void textBoxCollisionHandle(TextBox go)
        {
            go.isOpen = true;
        }

        /// <summary>
        /// Only lands the entity from above; side and underside contacts and any upward motion pass
        /// through. The intersection test is repeated because earlier messages in the same pass may
        /// already have moved the entity clear.
        /// </summary>
        protected void platformCollisionHandle(Message message)
        {
            Platform platform = (Platform)message.Sender;
            if (!Physics.Intersects(platform.getRelHitBox(), getRelHitBox()))
                return;

            float xside = 0;
            float yside = 0;

            float dx_r = this.PosX + this.SizeX - platform.PosX;
            float dx_l = this.PosX - (platform.PosX + platform.SizeX);
            float dy_t = this.PosY - this.SizeY - platform.PosY;
            float dy_b = this.PosY - (platform.PosY - platform.SizeY);

            if (System.Math.Abs(dx_r) < System.Math.Abs(dx_l))
                xside = dx_r;
            else
                xside = dx_l;

            if (System.Math.Abs(dy_t) < System.Math.Abs(dy_b))
                yside = dy_t;
            else
                yside = dy_b;

            if (System.Math.Abs(xside) < System.Math.Abs(yside))
            {
                return;
            }
            else
            {
                if (yside < 0)
                {
                    if (VelY > 0)
                        return;
                    // Lifts the bottom to one unit below the platform top, so the boxes still
                    // overlap by one unit: yside -5 lifts by 4.
                    this.PosY -= yside + 1;
                    // Records the surface height landed on, sets the onPlatform flag that Player
                    // clears each pass, and zeroes fall speed so gravity restarts from rest.
                    oldPlatPosY = (int)platform.PosY;
                    onPlatform = true;
                    this.m_physState = PhysState.GROUND;
                    VelY = 0;
                }
                
            }
        }

        /// <summary>
        /// Side hits push the entity one unit clear, vertical hits move it back by the overlap and
        /// stop its vertical motion, and a landing from above also sets the ground state.
        /// </summary>
        protected void blockCollisionHandle(Message message)
        {
            Block block = (Block)message.Sender;
            if (!Physics.Intersects(block.getRelHitBox(), getRelHitBox()))
                return;
            float xside = 0;
            float yside = 0;

            float dx_r = this.PosX + this.SizeX - block.PosX;
            float dx_l = this.PosX - (block.PosX + block.SizeX);
            float dy_t = this.PosY - this.SizeY - block.PosY;
            float dy_b = this.PosY - (block.PosY - block.SizeY);

            if (System.Math.Abs(dx_r) < System.Math.Abs(dx_l))
                xside = dx_r;
            else
                xside = dx_l;

            if (System.Math.Abs(dy_t) < System.Math.Abs(dy_b))
                yside = dy_t;
            else
                yside = dy_b;

            if (System.Math.Abs(xside) < System.Math.Abs(yside))
            {
                if (xside > 0)
                {
                    xside += 1;
                }
                else
                {
                    xside -= 1;
                }
                // xside 3 becomes 4, so the right edge ends one unit left of the block's left
                // edge.
                this.PosX -= xside;
            }
            else
            {
                this.PosY -= yside;
                if (yside < 0)
                {
                    if (VelY > 0)
                        return;
                    // After the snap the bottom sits exactly on the block top; lowering by one
                    // keeps a one-unit overlap, the same as a platform landing.
                    this.PosY -= 1;
                    oldPlatPosY = (int)block.PosY;
                    onPlatform = true;
                    this.m_physState = PhysState.GROUND;
                }
                // Zeroes vertical speed for head hits and landings; when the bottom overlaps the
                // top but the entity is rising, the early return keeps its speed after the snap.
                VelY = 0;
            }
        }

        public int Speed
        {
            get { return this.m_speed; }
            set { this.m_speed = value; }
        }

        public float VelX
        {
            get { return this.m_velX; }
            set { this.m_velX = value; }
        }

        public float VelY
        {
            get { return this.m_velY; }
            set { this.m_velY = value; }
        }

        public float AccelX
        {
            get { return this.m_accelX; }
            set { this.m_accelX = value; }
        }

        public float AccelY
        {
            get { return this.m_accelY; }
            set { this.m_accelY = value; }
        }

        public PhysState PhysState
        {
            get { return this.m_physState; }
            set { this.m_physState = value; }
        }


        protected int oldPlatPosY;
        /// <summary>
        /// Collision position at the start of the frame, stored by Player.update before it moves.
        /// </summary>
        protected float oldx, oldy;
        protected Vector2 frameForce;
        /// <summary>
        /// True while standing on something: Player clears it at the start of each message pass,
        /// the landing handlers set it, and gravity and jumping depend on it.
        /// </summary>
        protected bool onPlatform = true;
    }
}
