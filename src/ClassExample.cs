/*
 * A five-circle star bounces between two thumbstick-driven paddles in an 800 by 600 world.
 * InitializeWorld builds the paddles and the star and picks a random speed; UpdateWorld then,
 * every frame, moves the paddles and the star, reverses speedX on paddle contact, and handles the
 * star crossing the world edges. mParticle1 is the centre circle and the only one checked against
 * the world bounds, while mParticle2 to mParticle5 are the outer circles and the only ones checked
 * against the paddles. speedX and speedY are shared by SetRandomSpeed, MoveStarBy and the bounce
 * checks. The A button resets the star and the B button stacks it into a bullseye.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using XNACS1Lib;

namespace ClassExample
{
    public class ClassExample : XNACS1Base
    {
        private XNACS1Rectangle leftPaddle;
        private XNACS1Rectangle rightPaddle;
        private float speedX;
        private float speedY;
        /// <summary>
        /// The centre circle: its position is echoed to the status bar and drives the edge checks.
        /// </summary>
        private XNACS1Circle mParticle1;
        private XNACS1Circle mParticle2;
        private XNACS1Circle mParticle3;
        private XNACS1Circle mParticle4;
        private XNACS1Circle mParticle5;
        
        protected override void InitializeWorld()
        {
            //1: SetResolution
            XNACS1Base.SetAppWindowPixelDimension(false, 800, 600);

            //2: SetWorldCoordinate
            XNACS1Base.World.SetWorldCoordinate(Vector2.Zero, 800);

            //3: SetBackgroundColor
            XNACS1Base.World.SetBackgroundColor(Color.LightGray);
            leftPaddle = new XNACS1Rectangle();
            leftPaddle.CenterX = 30;
            leftPaddle.CenterY = 300;
            leftPaddle.Width = 15;
            leftPaddle.Height = 100;
            leftPaddle.Color = Color.Brown;
            leftPaddle.Label = "Left\nPaddle";

            rightPaddle = new XNACS1Rectangle();
            rightPaddle.CenterX = 770;
            rightPaddle.CenterY = 300;
            rightPaddle.Width = 15;
            rightPaddle.Height = 100;
            rightPaddle.Color = Color.Pink;
            rightPaddle.Label = "Right\nPaddle";

            // Must run before the first UpdateWorld, since every update reads all five particle
            // fields.
            CreateStarAt(200, 300);

            // Horizontal speed spans -8 to 8 but vertical only -1 to 1, so the star mostly travels
            // toward a paddle.
            float vx = XNACS1Base.RandomFloat(-8, 8);
            float vy = XNACS1Base.RandomFloat(-1, 1);
            SetRandomSpeed(vx, vy);
        }

        protected override void UpdateWorld()
        {
            //exit when back is clicked
            if (XNACS1Base.GamePad.ButtonBackClicked())
            {
                this.Exit();
            }

            MoveThePaddles();
            MoveStarBy(speedX, speedY);

            // Only the horizontal direction is reversed on a hit, and the vertical speed is kept.
            if (CollideWithStar(leftPaddle) || CollideWithStar(rightPaddle))
            {
                speedX *= -1;
            }

            if (XNACS1Base.GamePad.ButtonAClicked())
            {
                ResetStarTo(400, 300);
            }

            // Leaving past the left or right edge respawns the star at a random point with x
            // between 300 and 500 and y between 200 and 400, and ResetStarTo also draws a new
            // random speed.
            if ((mParticle1.CenterX < 0) || (mParticle1.CenterX > 800))
            {
                speedX *= -1;
                ResetStarTo(RandomFloat(300, 500), RandomFloat(200, 400));
            }

            // The top and bottom edges bounce instead of respawning, tested on the centre point
            // only, so the outer circles can cross the edge first.
            if ((mParticle1.CenterY < 0) || (mParticle1.CenterY > 600))
            {
                speedY *= -1;
            }

            if (XNACS1Base.GamePad.ButtonBClicked())
            {
                ChangeToBullseye();
            }

            //echo the position of the star to the bottom console
            EchoToBottomStatus("Star at:" + mParticle1.Center);
        }

        private void MoveThePaddles()
        {
            // XNA thumbstick Y ranges from -1 to 1, so a paddle moves at most 5 world units per
            // frame.
            leftPaddle.CenterY += 5 * GamePad.ThumbSticks.Left.Y;
            rightPaddle.CenterY += 5 * GamePad.ThumbSticks.Right.Y;
        }
        private void SetRandomSpeed(float sx, float sy)
        {
            speedX = sx;
            speedY = sy;
        }
        private void ChangeToBullseye()
        {
            // Every circle takes the centre of mParticle1, with radii from 25 down to 5;
            // ResetStarTo restores the plus layout and radii.
            mParticle1.Radius = 5;
            mParticle2.Center = mParticle1.Center;
            mParticle2.Radius = 25;
            mParticle3.Center = mParticle1.Center;
            mParticle3.Radius = 20;
            mParticle4.Center = mParticle1.Center;
            mParticle4.Radius = 15;
            mParticle5.Center = mParticle1.Center;
            mParticle5.Radius = 10;
        }
        private void CreateStarAt(float xPos, float yPos)
        {
            // Outer circles sit 20 units right, left, above and below the centre with radius 10,
            // e.g. a star at (200,300) puts mParticle4 at (200,320).
            mParticle2 = new XNACS1Circle(new Vector2(xPos + 20, yPos), 10);
            mParticle2.Color = new Color(50, 255, 50);
            mParticle3 = new XNACS1Circle(new Vector2(xPos - 20, yPos), 10);
            mParticle3.Color = new Color(100, 100, 255);
            mParticle4 = new XNACS1Circle(new Vector2(xPos, yPos + 20), 10);
            mParticle4.Color = new Color(255, 150, 150);
            mParticle5 = new XNACS1Circle(new Vector2(xPos, yPos  - 20), 10);
            mParticle5.Color = new Color(200, 255, 200);

            mParticle1 = new XNACS1Circle(new Vector2(xPos, yPos), 20, "SoccerBall");
        }
        private void ResetStarTo(float xPos, float yPos)
        {
            mParticle1.CenterX = xPos;
            mParticle1.CenterY = yPos;
            mParticle1.Radius = 20;
            mParticle2.CenterX = xPos + 20;
            mParticle2.CenterY = yPos;
            mParticle2.Radius = 10;
            mParticle3.CenterX = xPos - 20;
            mParticle3.CenterY = yPos;
            mParticle3.Radius = 10;
            mParticle4.CenterX = xPos;
            mParticle4.CenterY = yPos + 20;
            mParticle4.Radius = 10;
            mParticle5.CenterX = xPos;
            mParticle5.CenterY = yPos - 20;
            mParticle5.Radius = 10;

            // A reset uses a wider speed range than startup: x from -10 to 10, y from -2 to 2.
            SetRandomSpeed(RandomFloat(-10, 10), RandomFloat(-2, 2));
        }
        private void MoveStarBy(float dx, float dy)
        {
            // All five circles shift by the same amount, so either layout keeps its shape.
            mParticle1.CenterX += dx;
            mParticle1.CenterY += dy;
            mParticle2.CenterX += dx;
            mParticle2.CenterY += dy;
            mParticle3.CenterX += dx;
            mParticle3.CenterY += dy;
            mParticle4.CenterX += dx;
            mParticle4.CenterY += dy;
            mParticle5.CenterX += dx;
            mParticle5.CenterY += dy;
        }
        private bool CollideWithStar(XNACS1Rectangle aPaddle)
        {
            // The centre circle is not tested; in the bullseye shape the outer circles share its
            // centre and are larger, so hits still register.
            return aPaddle.Collided(mParticle2) ||
                   aPaddle.Collided(mParticle3) ||
                   aPaddle.Collided(mParticle4) ||
                   aPaddle.Collided(mParticle5);
        }
    }
}
