using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace tailcat
{
    /// <summary>
    /// World y grows upward while screen y grows downward, so translations flip the vertical axis.
    /// </summary>
    public class Camera
    {       
        public float size_X, size_Y, pos_X, pos_Y, zoom_X, zoom_Y;
        private float normalY, pushY, diffY;

        public Camera(float width, float height) {
            pos_X = width / 2f;
            pos_Y = normalY = 200;
            size_X = width;
            size_Y = height;
            pushY = size_Y / 1.5f;
            zoom_X = 1;
            zoom_Y = 1;
            diffY = 0;
        }

        /*
         * This function returns a rectangle that contains the dimensions of the objects draw box, after it has been adjusted with the position of the camera
         * Pass in an object and the function outputs a rectangle that represents the rectangle that will be drawn to screen where black space is the top left Of the resulting image
         */
        public Rectangle GetCamTranslation(float x, float y, float width, float height)
        {
            // Example with a 1024×768 view and pos (512, 384): world (512, 384) maps to screen
            // (512, 384). World y = pos_Y + 384 maps to screen row 0.
            return new Rectangle((int)((x - pos_X + (size_X / 2)) * zoom_X),
                (int)((size_Y - (y - pos_Y + (size_Y / 2)) ) * zoom_Y),
                (int)(width * zoom_X),
                (int)(height * zoom_Y));
        }

        /*
         * This function returns a rectangle that contains the dimensions of the objects draw box, after it has been adjusted with the position of the camera
         * Pass in an object and the function outputs a rectangle that represents the rectangle that will be drawn to screen
         */
        public Rectangle GetCamTranslation(GameObject obj)
        {
            return GetCamTranslation(obj.getDrawX(), obj.getDrawY(), obj.getDrawWidth(), obj.getDrawHeight());
        }

        /*
         * This function sets the initial position of the camera based on the mc's position
         */
        public void SetInitialPos(Player tc)
        {
            diffY = 0;
            pos_X = tc.PosX - tc.SizeX / 2;
            pos_Y = tc.PosY - tc.SizeY / 2;

        }

        /*
         * This function updates the position of the camera based on map boundries and where the mc is moving
         */
        public void updatePos(Player tc)
        {
            //Desired position of the camera
            float newDesiredX = (tc.PosX + tc.SizeX / 2 - pos_X) * zoom_X;
            //Moves the X position by half the distance from the center 
            pos_X += newDesiredX / 2;
            // Vertical tracking starts when the player rises within 100 units of the top of the
            // view.
            float thresholdY = pos_Y + size_Y / 2 - 100;

            //Checks to see if the tc is above a certain Y value and adjusts the distance based on the distance
            if (tc.PosY > thresholdY)
            {
                diffY += tc.VelY;
            }
            else if (tc.VelY < 0)
            {
                diffY += tc.VelY;
            }

            // Half of the pending offset is applied and half carried over. Example: diffY 20 moves
            // 10, keeps 10, then moves 5.
            pos_Y += diffY / 2;
            diffY -= diffY / 2;

            // Keeps the bottom edge of the view at or above world y 0.
            if (pos_Y < size_Y / 2)
            {
                pos_Y = size_Y / 2;
            }
        }


    }
}
