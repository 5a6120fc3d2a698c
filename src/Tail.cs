/*
 * Models the player's tail as a chain of points. segments[0] is the free end pushed by a whip
 * force, and the last segment is held at an anchor. Each frame, Update moves the free end and a
 * TailTip entity. parseMessages then handles the tip's collision messages, which may push it out
 * of blocks, pulls the chain tight behind it and asks the player to re-anchor. SetAnchor shifts
 * the whole chain so its last point sits on the anchor. The segment count starts at 40 and stays
 * between 1 and 70.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace tailcat
{
    public class Tail
    {
        /// <summary>
        /// Width and height of each drawn segment and of the tip's hitbox.
        /// </summary>
        private const int tailSegSize = 21;
        private const int maxNumSegments = 70;
        private const int defaultNumSegments = 40;

        public Vector2 whipForce;
        Player player;

        public TailTip tip;

        Texture2D tailSegTexture;
        Texture2D tailSegInTexture;
        Texture2D tailSegOutTexture;

        private List<Vector2> segments;
        private Vector2 anchorPos;
        private float segDist;

        public Rectangle Tip
        {
            get
            {
                return tip.hitbox;
            }
        }
        public bool Stationary
        {
            get
            {
                // A force shorter than 15 units counts as no whip.
                return whipForce.Length() < 15;
            }
        }
        public int Segments
        {
            get
            {
                return segments.Count;
            }
        }

        /// <summary>
        /// Collision body for the free end: it takes part in physics messages but draws nothing,
        /// because the segments are drawn by Tail.
        /// </summary>
        public class TailTip : GameEntity
        {
            public int segSize;
            /// <summary>
            /// Updated only in Move, so pushes from the collision handlers change PosX/PosY but
            /// reach this rectangle only at the next Move.
            /// </summary>
            public Rectangle hitbox;
            public TailTip(int x, int y, int segSize)
                : base(x, y, segSize, segSize, "TailTip", "Tail.cs")
            {

                // Equal old and new positions make the first midpoint test use the real position.
                oldx = PosX = x;
                oldy = PosY = y;
                this.segSize = segSize;
                hitbox = new Rectangle((int)PosX, (int)PosY, segSize, segSize);
            }

            public void Move(int x, int y)
            {
                oldx = PosX;
                oldy = PosY;
                PosX = x;
                PosY = y;

                hitbox.X = (int)PosX;
                hitbox.Y = (int)PosY;
            }

            public override void update(GameTime gt)
            {
            }

            /// <summary>
            /// Tests a tip-sized box at the midpoint of the last move, which can catch a block the
            /// tip passed partly through in one step. On overlap, the current position is pushed
            /// out along the axis with the smaller offset. Example: block at x 100 with width 50,
            /// midpoint x 90, tip size 21 gives x1 = 11 and x2 = -60. The x offset is therefore 11,
            /// and if the y offset is larger, PosX drops by 11.
            /// </summary>
            private bool MidBlockCollisionHandle(Block go, float midX, float midY)
            {
                if (Physics.Intersects(go.getRelHitBox(), new Rectangle((int)midX, (int)midY, (int)SizeX, (int)SizeY)))
                {

                }
                else { return false; }

                float xOffset = 0.0f;
                float yOffset = 0.0f;

                // get overlaps from each side
                float x1 = midX + SizeX - go.PosX;
                float x2 = midX - (go.PosX + go.SizeX);

                // Both boxes span from PosY down to PosY - SizeY in these sums.
                float y1 = midY - SizeY - go.PosY;
                float y2 = midY - (go.PosY - go.SizeY);

                if (Math.Abs(x1) < Math.Abs(x2)) { xOffset = x1; }
                else { xOffset = x2; }

                if (Math.Abs(y1) < Math.Abs(y2)) { yOffset = y1; }
                else { yOffset = y2; }

                if (Math.Abs(xOffset) < Math.Abs(yOffset)) { PosX -= xOffset; }
                else { PosY -= yOffset; }

                return true;
            }
            private void destructHandle(DestructoBlock go)
            {
                // The block is destroyed first, yet the tip is still pushed out of it on this
                // frame.
                go.destroyBlock();

                if (MidBlockCollisionHandle(go, (oldx + PosX) / 2, (oldy + PosY) / 2)) { return; }
                
                float xOffset = 0.0f;
                float yOffset = 0.0f;

                // get overlaps from each side
                float x1 = PosX + SizeX - go.PosX;
                float x2 = PosX - (go.PosX + go.SizeX);

                float y1 = PosY - SizeY - go.PosY;
                float y2 = PosY - (go.PosY - go.SizeY);

                if (Math.Abs(x1) < Math.Abs(x2)) { xOffset = x1; }
                else { xOffset = x2; }

                if (Math.Abs(y1) < Math.Abs(y2)) { yOffset = y1; }
                else { yOffset = y2; }

                if (Math.Abs(xOffset) < Math.Abs(yOffset)) { PosX -= xOffset; }
                else { PosY -= yOffset; }
            }
            /// <summary>
            /// The same push-out as destructHandle without destroying anything: the midpoint test
            /// first, then the same overlap rule at the current position.
            /// </summary>
            private void blockCollisionHandle(Block go)
            {
                if (MidBlockCollisionHandle(go, (oldx + PosX) / 2, (oldy + PosY) / 2)) { return; }

                float xOffset = 0.0f;
                float yOffset = 0.0f;

                // get overlaps from each side
                float x1 = PosX + SizeX - go.PosX;
                float x2 = PosX - (go.PosX + go.SizeX);

                float y1 = PosY - SizeY - go.PosY;
                float y2 = PosY - (go.PosY - go.SizeY);

                if (Math.Abs(x1) < Math.Abs(x2)) { xOffset = x1; }
                else { xOffset = x2; }

                if (Math.Abs(y1) < Math.Abs(y2)) { yOffset = y1; }
                else { yOffset = y2; }

                if (Math.Abs(xOffset) < Math.Abs(yOffset)) { PosX -= xOffset; }
                else { PosY -= yOffset; }
            }

            public void parseMessages()
            {
                // Handles messages oldest first until the list is empty, including any added
                // during handling.
                while (getMessages().Count > 0)
                {
                    var m = getMessages()[0];
                    getMessages().RemoveAt(0);
                    var go = m.Sender;

                    if (m != null)
                    {
                        switch (m.Id)
                        {

                            case MessageID.TOUCHING_ENVIRONMENT:
                                // A DestructoBlock contact acts only when the message data is
                                // true; Data must be a bool or the cast throws.
                                if (m.Sender is DestructoBlock && (bool)m.Data) { destructHandle((DestructoBlock)go); }
                                if (m.Sender is TextBox) { textBoxCollisionHandle((TextBox)go); }

                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            public override void draw(SpriteBatch sb, Camera camera, GameTime gt)
            {
                return;
            }
            public override void loadSprites(ImageStore store)
            {

            }
        }

        /// <summary>
        /// Lays out 40 points at segDist spacing toward positive X from initPos. The last point
        /// becomes the anchor, and the tip starts offset by +200 on both axes from segments[0].
        /// </summary>
        public Tail(Vector2 initPos, float segDist, Player player)
        {
            this.segDist = segDist;
            tailSegTexture = null;
            segments = new List<Vector2>();
            for (int i = 0; i < defaultNumSegments; i++)
            {
                segments.Add(new Vector2(initPos.X + segDist * i, initPos.Y));
            }
            anchorPos = segments[segments.Count - 1];

            tip = new TailTip((int)segments[0].X + 200, (int)segments[0].Y + 200, tailSegSize);

            this.player = player;
        }
        /// <summary>
        /// Must run before Draw, which uses the in and out textures.
        /// </summary>
        public void loadSprites(ImageStore img)
        {
            tailSegTexture = img.LoadStaticImage("art//tailseg");
            tailSegInTexture = img.LoadStaticImage("art//tailseg_in");
            tailSegOutTexture = img.LoadStaticImage("art//tailseg_out");
        }
        public void Update(Vector2 force)
        {
            whipForce = force;
            // A zero force leaves the tail as it is. Otherwise the tip goes one further force step
            // past segments[0]. With segments[0] at (100, 50) and force (10, 0), the segment moves
            // to (110, 50) and the tip to (120, 50), truncated to int.
            if (whipForce != Vector2.Zero)
            {
                segments[0] += force;
                tip.Move((int)(segments[0].X + force.X), (int)(segments[0].Y + force.Y));
            }
        }

        public void parseMessages(Player player)
        {
            tip.parseMessages();
            // The tip's resolved position becomes the free end, so block pushes carry into the
            // chain.
            segments[0] = new Vector2(tip.PosX, tip.PosY);
            
            int i = 0;
            for (int j = 1; j < segments.Count; j++)
            {
                Vector2 dir = segments[i] - segments[j];
                if (dir != Vector2.Zero) { dir.Normalize(); }
                // Steps each point one unit at a time toward the previous point until it is within
                // segDist, always taking at least one step. Example: segDist 5, previous point at
                // (0, 0), point at (12, 0): seven steps leave it at (5, 0). A coincident pair has
                // a zero direction and stops after one step.
                do
                {
                    segments[j] += dir;
                } while (Vector2.Distance(segments[i], segments[j]) > segDist);
                i++;
            }
            // Runs after the chain is rebuilt so the player can re-anchor it.
            player.SetAnchorTails();
        }

        public void Reset(Player player)
        {
            // Drops pending tip messages so earlier collisions do not act on the new layout. The
            // rebuild restores the default 40 segments, undoing Increase and Decrease.
            tip.getMessages().Clear();
            segments.Clear();
            for (int i = 0; i < defaultNumSegments; i++)
            {
                segments.Add(new Vector2(player.PosX + segDist * i, player.PosY));
            }
            anchorPos = segments[segments.Count - 1];

            tip.Move((int)(segments[0].X) +200, (int)(segments[0].Y) +200);
        }
        
        public void Draw(SpriteBatch sb, Camera cam)
        {
            // All outer textures are drawn before any inner one, so inner shapes cover outlines
            // where neighbouring segments overlap.
            foreach (Vector2 seg in segments)
            {
                sb.Draw(tailSegOutTexture, cam.GetCamTranslation(seg.X, seg.Y, tailSegSize, tailSegSize), Color.White);
            }
            foreach (Vector2 seg in segments)
            {
                sb.Draw(tailSegInTexture, cam.GetCamTranslation(seg.X, seg.Y, tailSegSize, tailSegSize), Color.White);
            }
        }

        public void SetAnchor(Vector2 anchorPos)
        {
            this.anchorPos = anchorPos;
            AlignToAnchor();
        }
        public void Increase(int numSegments)
        {
            if (segments.Count >= maxNumSegments) { return; }
            // New points copy the last point, stacking at the anchor end, and the total never
            // passes 70.
            for (int i = 0; i < numSegments && segments.Count < maxNumSegments; i++)
                segments.Add(new Vector2(segments[segments.Count - 1].X, segments[segments.Count - 1].Y));
            tip.Move((int)(segments[0].X), (int)(segments[0].Y));
        }
        public void Decrease(int numSegments)
        {
            // Removes points from the anchor end but never below one. anchorPos is unchanged, so
            // the next SetAnchor moves the new last point onto it.
            for (int i = 0; i < numSegments; i++)
            {
                if (segments.Count == 1)
                    return;
                segments.RemoveAt(segments.Count - 1);
            }
        }
        private void AlignToAnchor() {
            // Shifts every point by the same amount, keeping the shape while the last point lands
            // on anchorPos.
            Vector2 move = segments[segments.Count - 1] - anchorPos;
            for (int i = 0; i < segments.Count; i++)
            {
                segments[i] -= move;
            }
            tip.Move((int)(segments[0].X), (int)(segments[0].Y));
        }
    }

}
