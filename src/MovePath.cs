/*
 * Pulls a target object toward the player by a fifth of their remaining offset on each update
 * until their hitboxes touch, then reports done.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace tailcat
{
    public class MovePath
    {
        public const float SEGMENTS = 5;
        private Player m_cat;
        private GameObject m_target;
        private bool m_done;
        float xMove;
        float yMove;
        public MovePath(Player cat, GameObject go)
        {
            m_cat = cat;
            m_target = go;

            calcEatPath();
        }

        public void calcEatPath()
        {
            // Recomputed every step, so the approach slows geometrically: an offset of 100 becomes
            // 80, then 64.
            xMove = (m_cat.PosX - m_target.PosX) / SEGMENTS;
            yMove = (m_cat.PosY - m_target.PosY) / SEGMENTS;
        }
        public void update()
        {
            if (Physics.Intersects(m_cat.getRelHitBox(), m_target.getRelHitBox()))
            {
                // Once set, done stays true.
                m_done = true;
                return;
            }
            calcEatPath();
            m_target.PosX += xMove;
            m_target.PosY += yMove;
        }
        public bool isDone()
        {
            return m_done;
        }
    }
}
