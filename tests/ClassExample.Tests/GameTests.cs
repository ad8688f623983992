/*
 * Tests the ClassExample game through its real window and graphics device. Each test gets a fresh
 * game that has already run one frame, feeds key states in one update at a time through Frame, and
 * then reads the game's private fields by reflection and its back buffer by pixel. The field names
 * passed to Get must match ClassExample's fields, or GetField returns null and the test fails with
 * a null reference. Positions are world units; PixelAt takes window pixels counted down from the
 * top.
 */
using System;
using System.Collections;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XNACS1Lib;
using Xunit;

namespace ClassExample.Tests
{
    /// <summary>
    /// The game as Program starts it, with keys fed to the pad. One class: SDL wants one thread.
    /// </summary>
    public class GameTests : IDisposable
    {
        private class TestGame : ClassExample
        {
            /// <summary>
            /// Each call is one update with exactly these keys held and everything else released.
            /// Holding a key in two calls in a row is still one press, because a click needs the
            /// key up in the frame before.
            /// </summary>
            public void Frame(params Keys[] keys)
            {
                GamePad.Update(new KeyboardState(keys), new GamePadState());
                UpdateWorld();
            }

            /// <summary>
            /// Draws the current world without presenting it, then reads back that single
            /// back-buffer pixel.
            /// </summary>
            public Color PixelAt(int x, int y)
            {
                Draw(new GameTime());
                Color[] pixel = new Color[1];
                GraphicsDevice.GetBackBufferData(new Rectangle(x, y, 1, 1), pixel, 0, 1);
                return pixel[0];
            }
        }

        private TestGame mGame = new TestGame();

        public GameTests()
        {
            // RunOneFrame builds the world and runs one update, so the star has already moved once
            // by Speed when a test starts (see the assertion on Star().Center in the start test).
            mGame.RunOneFrame();
        }

        public void Dispose()
        {
            mGame.Dispose();
        }

        /// <summary>
        /// Pass null as owner for a static field. A private field must be looked up on the type
        /// that declares it, because GetField on a derived type does not find it.
        /// </summary>
        private static object Field(Type type, string name, object owner)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(owner);
        }

        private T Get<T>(string name)
        {
            return (T)Field(typeof(ClassExample), name, mGame);
        }

        private XNACS1Circle Star(int n = 1) { return Get<XNACS1Circle>("mParticle" + n); }
        private Vector2 Speed { get { return new Vector2(Get<float>("speedX"), Get<float>("speedY")); } }

        private (float, float, float)[] Circles()
        {
            return Array.ConvertAll(new[] { 1, 2, 3, 4, 5 }, n => (Star(n).CenterX, Star(n).CenterY, Star(n).Radius));
        }

        /// <summary>
        /// The star shape at (x, y), with a reset's speed.
        /// </summary>
        private void AssertStarAt(float x, float y)
        {
            // The expected layout is a radius-20 centre circle with four radius-10 circles 20
            // units right, left, up and down, in field order 1 to 5. For example, a reset at (400,
            // 300) gives (420, 300), (380, 300), (400, 320) and (400, 280).
            Assert.Equal(new[] { (x, y, 20f), (x + 20, y, 10f), (x - 20, y, 10f), (x, y + 20, 10f), (x, y - 20, 10f) }, Circles());
            Assert.InRange(Speed.X, -10, 10);
            Assert.InRange(Speed.Y, -2, 2);
        }

        [Fact]
        public void StartShowsPaddlesAndStar()
        {
            Assert.Equal(new Rectangle(0, 0, 800, 600), mGame.GraphicsDevice.Viewport.Bounds);
            XNACS1Rectangle left = Get<XNACS1Rectangle>("leftPaddle");
            Assert.Equal((30f, 300f, 15f, 100f, "Left\nPaddle"), (left.CenterX, left.CenterY, left.Width, left.Height, left.Label));
            Assert.Equal("Right\nPaddle", Get<XNACS1Rectangle>("rightPaddle").Label);
            Assert.Equal(Color.LightGray, mGame.PixelAt(400, 40));
            Assert.Equal(Color.Brown, mGame.PixelAt(30, 300));
            Assert.Equal(Color.Pink, mGame.PixelAt(770, 300));
            // The star starts at (200, 300) and has moved once by Speed. Its start speed range is
            // narrower than a reset's.
            Assert.Equal((new Vector2(200, 300) + Speed, 20f, 10f), (Star().Center, Star().Radius, Star(5).Radius));
            Assert.InRange(Speed.X, -8, 8);
            Assert.InRange(Speed.Y, -1, 1);
        }

        [Fact]
        public void StarFliesAndBouncesOffTheTop()
        {
            Vector2 speed = Speed;
            Vector2 start = Star().Center;
            mGame.Frame();
            Assert.Equal(start + speed, Star().Center);
            // Y 700 is above the 600-unit-high window.
            Star().CenterY = 700;
            mGame.Frame();
            Assert.Equal(new Vector2(speed.X, -speed.Y), Speed);
        }

        [Fact]
        public void KeysMoveThePaddles()
        {
            mGame.Frame(Keys.W, Keys.Down);
            // Each key moves its paddle 5 units per frame. The left paddle's top edge is now 305 +
            // 100 / 2 = 355, which is pixel row 600 − 355 = 245, so row 246 lies just inside the
            // paddle.
            Assert.Equal((305f, 295f), (Get<XNACS1Rectangle>("leftPaddle").CenterY, Get<XNACS1Rectangle>("rightPaddle").CenterY));
            // Y grows upward: the paddle's top is now at row 245.
            Assert.Equal(Color.Brown, mGame.PixelAt(30, 246));
        }

        [Fact]
        public void PaddleHitFlipsOnlyHorizontalSpeed()
        {
            Vector2 speed = Speed;
            // Putting the paddle on the star makes their bounding boxes overlap.
            Get<XNACS1Rectangle>("rightPaddle").Center = Star().Center;
            mGame.Frame();
            Assert.Equal(new Vector2(-speed.X, speed.Y), Speed);
        }

        [Fact]
        public void LeavingASideResetsTheStar()
        {
            // B first changes the star's shape, so the check shows that leaving the window
            // restores the star layout.
            mGame.Frame(Keys.B);
            Star().CenterX = 900;
            mGame.Frame();
            Assert.InRange(Star().CenterX, 300, 500);
            Assert.InRange(Star().CenterY, 200, 400);
            AssertStarAt(Star().CenterX, Star().CenterY);
        }

        [Fact]
        public void AResetsTheStarOncePerPress()
        {
            mGame.Frame(Keys.B);
            mGame.Frame(Keys.A);
            AssertStarAt(400, 300);
            // A is still held from the last frame, so this is not a new click, and the star only
            // moves by Speed.
            mGame.Frame(Keys.A);
            Assert.Equal(new Vector2(400, 300) + Speed, Star().Center);
        }

        [Fact]
        public void BTurnsTheStarIntoABullseye()
        {
            mGame.Frame(Keys.B);
            float x = Star().CenterX;
            float y = Star().CenterY;
            Assert.Equal(new[] { (x, y, 5f), (x, y, 25f), (x, y, 20f), (x, y, 15f), (x, y, 10f) }, Circles());
        }

        [Fact]
        public void StatusLineEchoesTheStar()
        {
            mGame.Frame();
            // Vector2's ToString gives the text after "Star at:".
            Assert.Equal("Star at:" + Star().Center, Field(typeof(XNACS1Base), "mStatus", mGame));
        }

        [Fact]
        public void EscapeEndsTheRun()
        {
            // Earlier tests' games left GL contexts that the run loop would delete after SDL shut down.
            ((IList)Field(typeof(GraphicsDevice), "_disposeContexts", null)).Clear();
            mGame.Frame(Keys.Escape);
            // Run must return for the test to finish, so the test hangs if the Escape frame does
            // not make the game exit.
            mGame.Run();
        }
    }
}
