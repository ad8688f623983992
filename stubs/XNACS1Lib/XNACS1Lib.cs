// Stand-in for XNACS1Lib, which no registry serves: only what src/ClassExample.cs calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace XNACS1Lib
{
    /// <summary>
    /// Builds the world, updates it every frame, and draws every shape in the order made.
    /// </summary>
    public abstract class XNACS1Base : Game
    {
        private static GraphicsDeviceManager mGraphics;
        internal static List<XNACS1Primitive> mShapes;
        internal static Texture2D mPixel;
        internal static Texture2D mDisc;
        internal static SpriteFontBase mFont;
        private SpriteBatch mBatch;
        private string mStatus = "";

        public static XNACS1World World { get; private set; }
        public static XNACS1GamePad GamePad { get; private set; }

        protected XNACS1Base()
        {
            mGraphics = new GraphicsDeviceManager(this);
            mShapes = new List<XNACS1Primitive>();
            World = new XNACS1World();
            GamePad = new XNACS1GamePad();
        }

        protected abstract void InitializeWorld();
        protected abstract void UpdateWorld();

        public static void SetAppWindowPixelDimension(bool fullScreen, int width, int height)
        {
            mGraphics.IsFullScreen = fullScreen;
            mGraphics.PreferredBackBufferWidth = width;
            mGraphics.PreferredBackBufferHeight = height;
            mGraphics.ApplyChanges();
        }

        public static float RandomFloat(float min, float max)
        {
            return min + Random.Shared.NextSingle() * (max - min);
        }

        public void EchoToBottomStatus(string status)
        {
            mStatus = status;
        }

        protected override void Initialize()
        {
            mBatch = new SpriteBatch(GraphicsDevice);
            mPixel = new Texture2D(GraphicsDevice, 1, 1);
            mPixel.SetData(new[] { Color.White });
            // A white disc on a clear square.
            mDisc = new Texture2D(GraphicsDevice, 64, 64);
            mDisc.SetData(Enumerable.Range(0, 64 * 64).Select(i => new Vector2(i % 64 - 31.5f, i / 64 - 31.5f).Length() < 32 ? Color.White : Color.Transparent).ToArray());
            FontSystem fonts = new FontSystem();
            fonts.AddFont(File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf"));
            mFont = fonts.GetFont(16);
            base.Initialize();
            InitializeWorld();
        }

        protected override void Update(GameTime gameTime)
        {
            GamePad.Update(Keyboard.GetState(), Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One));
            UpdateWorld();
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(World.mBackground);
            mBatch.Begin();
            foreach (XNACS1Primitive shape in mShapes)
            {
                shape.Draw(mBatch, World.ToPixels(shape.Center, shape.Size, GraphicsDevice.Viewport));
            }
            mBatch.DrawString(mFont, mStatus, new Vector2(4, GraphicsDevice.Viewport.Height - mFont.LineHeight), Color.Black);
            mBatch.End();
        }
    }

    /// <summary>
    /// The lower-left corner and width fill the window, with Y growing upward.
    /// </summary>
    public class XNACS1World
    {
        private Vector2 mLowerLeft;
        private float mWidth;
        internal Color mBackground;

        public void SetWorldCoordinate(Vector2 lowerLeft, float width)
        {
            mLowerLeft = lowerLeft;
            mWidth = width;
        }

        public void SetBackgroundColor(Color color)
        {
            mBackground = color;
        }

        internal Rectangle ToPixels(Vector2 center, Vector2 size, Viewport window)
        {
            float scale = window.Width / mWidth;
            Vector2 topLeft = (center - mLowerLeft + new Vector2(-size.X, size.Y) / 2) * scale;
            return new Rectangle((int)topLeft.X, (int)(window.Height - topLeft.Y), (int)(size.X * scale), (int)(size.Y * scale));
        }
    }

    /// <summary>
    /// Player one's pad, or the keys W/S, Up/Down, A, B and Escape.
    /// </summary>
    public class XNACS1GamePad
    {
        private Buttons mDown;
        private Buttons mWasDown;

        public GamePadThumbSticks ThumbSticks { get; private set; }

        public void Update(KeyboardState keys, GamePadState pad)
        {
            mWasDown = mDown;
            mDown = 0;
            foreach ((Keys key, Buttons button) in new[] { (Keys.A, Buttons.A), (Keys.B, Buttons.B), (Keys.Escape, Buttons.Back) })
            {
                if (keys.IsKeyDown(key) || pad.IsButtonDown(button))
                {
                    mDown |= button;
                }
            }
            ThumbSticks = new GamePadThumbSticks(pad.ThumbSticks.Left + Axis(keys, Keys.W, Keys.S), pad.ThumbSticks.Right + Axis(keys, Keys.Up, Keys.Down));
        }

        public bool ButtonAClicked()
        {
            return Clicked(Buttons.A);
        }

        public bool ButtonBClicked()
        {
            return Clicked(Buttons.B);
        }

        public bool ButtonBackClicked()
        {
            return Clicked(Buttons.Back);
        }

        /// <summary>
        /// True only in the frame in which the button goes down.
        /// </summary>
        private bool Clicked(Buttons button)
        {
            return (mDown & button) != 0 && (mWasDown & button) == 0;
        }

        private static Vector2 Axis(KeyboardState keys, Keys up, Keys down)
        {
            return new Vector2(0, (keys.IsKeyDown(up) ? 1 : 0) - (keys.IsKeyDown(down) ? 1 : 0));
        }
    }

    /// <summary>
    /// A shape in world coordinates, drawn each frame as its texture tinted with its colour.
    /// </summary>
    public abstract class XNACS1Primitive
    {
        private Vector2 mCenter;
        private Texture2D mTexture;

        protected XNACS1Primitive(Vector2 center, Texture2D texture)
        {
            mCenter = center;
            mTexture = texture;
            XNACS1Base.mShapes.Add(this);
        }

        public Vector2 Center { get { return mCenter; } set { mCenter = value; } }
        public float CenterX { get { return mCenter.X; } set { mCenter.X = value; } }
        public float CenterY { get { return mCenter.Y; } set { mCenter.Y = value; } }
        public Color Color { get; set; } = Color.White;

        internal abstract Vector2 Size { get; }

        /// <summary>
        /// True while the two bounding boxes overlap.
        /// </summary>
        public bool Collided(XNACS1Primitive other)
        {
            return Math.Abs(CenterX - other.CenterX) < (Size.X + other.Size.X) / 2 &&
                   Math.Abs(CenterY - other.CenterY) < (Size.Y + other.Size.Y) / 2;
        }

        internal virtual void Draw(SpriteBatch batch, Rectangle bounds)
        {
            batch.Draw(mTexture, bounds, Color);
        }
    }

    /// <summary>
    /// A filled rectangle with its label centred on it.
    /// </summary>
    public class XNACS1Rectangle : XNACS1Primitive
    {
        public XNACS1Rectangle() : base(Vector2.Zero, XNACS1Base.mPixel) { }

        public float Width { get; set; }
        public float Height { get; set; }
        public string Label { get; set; } = "";

        internal override Vector2 Size { get { return new Vector2(Width, Height); } }

        internal override void Draw(SpriteBatch batch, Rectangle bounds)
        {
            base.Draw(batch, bounds);
            batch.DrawString(XNACS1Base.mFont, Label, bounds.Center.ToVector2() - XNACS1Base.mFont.MeasureString(Label) / 2, Color.Black);
        }
    }

    /// <summary>
    /// A filled disc, or the picture Content/&lt;textureName&gt;.png over its bounds.
    /// </summary>
    public class XNACS1Circle : XNACS1Primitive
    {
        public XNACS1Circle(Vector2 center, float radius, string textureName = null)
            : base(center, textureName == null ? XNACS1Base.mDisc : Texture2D.FromFile(XNACS1Base.mDisc.GraphicsDevice, Path.Combine(AppContext.BaseDirectory, "Content", textureName + ".png")))
        {
            Radius = radius;
        }

        public float Radius { get; set; }

        internal override Vector2 Size { get { return new Vector2(2 * Radius); } }
    }
}
