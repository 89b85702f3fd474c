/*
 * Keeps a 2D camera's world position inside a lock rectangle and adds a random shake offset. It
 * turns that position into a view matrix that puts it at the viewport centre, and it also draws
 * pixel lines and nine-slice windows with a SpriteBatch. SetCameraLock stores the bounds that
 * TrackPosition and BindPosition clamp against, so it should run before either; until then the
 * bounds are an empty rectangle at the origin. TrackPosition is the per-frame step that applies
 * velocity and shake, and Transform then builds the matrix from the resulting position.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Danger
{
    public class Camera
    {
        private List<Vector2> mapData;
        private Matrix transform;
        /// <summary>
        /// lockRectangle bounds the camera centre in world space. rectangle is the view area around
        /// the camera, 320 by 200 world units at zoom 1; SetCameraLock and TrackPosition rebuild
        /// it, and BindPosition's centring tests read it.
        /// </summary>
        private Rectangle lockRectangle, rectangle;
        private Vector2 position, velocity;
        private Random random;
        /// <summary>
        /// minZoom is set by SetCameraLock and raised to at least 0.5 by TrackPosition.
        /// </summary>
        private float zoom, minZoom;
        /// <summary>
        /// These are the shake amplitude, the per-axis weights for the shake and the frames of
        /// shake left; longTremor keeps the shake going after timeSpan runs out.
        /// </summary>
        private float tremor;
        private Vector2 tremorDirection;
        private int timeSpan;
        private bool longTremor, isLocked;

        public float Zoom
        {
            get { return zoom; }
        }
        public Rectangle LockRectangle
        {
            get { return lockRectangle; }
        }
        public bool IsLocked
        {
            get { return isLocked; } set { isLocked = value; }
        }
        public Vector2 Velocity
        {
            get { return velocity; } set { velocity = value; }
        }

        public Camera(Vector2 Position)
        {
            mapData = new List<Vector2>();
            position = Position;
            zoom = 1.0f;
            minZoom = 0f;
            rectangle = new Rectangle((int)position.X, (int)position.Y, 320, 160);
            random = new Random();
            isLocked = true;
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public void SetCameraLock (Rectangle LockRectangle)
        {
            lockRectangle = LockRectangle;
            rectangle = new Rectangle((int)-position.X - 160, (int)-position.Y - 100, 320, 200);
            float dim = lockRectangle.Width;
            // minZoom becomes the larger of the two view-to-lock size ratios. For a 640 by 800
            // lock, 320/640 = 0.5 and 200/800 = 0.25; the width ratio is not smaller, so the else
            // branch gives 0.5.
            if ((float)rectangle.Width / (float)lockRectangle.Width < (float)rectangle.Height / (float)lockRectangle.Height)
            {
                dim = lockRectangle.Height;
                minZoom = rectangle.Height / dim;
            }
            else
            {
                minZoom = rectangle.Width / dim;
            }
            zoom = 1f;
        }

        /// <summary>
        /// A non-zero TimeSpan shakes for that many TrackPosition calls and cancels any endless
        /// shake. A TimeSpan of 0 toggles endless shaking, so two such calls start it and then stop
        /// it. Direction scales the offset per axis, so (1, 0) shakes only horizontally.
        /// </summary>
        public void SetTremor (float Violence, Vector2 Direction, int TimeSpan)
        {
            tremor = Violence;
            tremorDirection = Direction;
            timeSpan = TimeSpan;
            if (timeSpan == 0)
            {
                longTremor = !longTremor;
            }
            else
            {
                longTremor = false;
            }
        }

        /// <summary>
        /// This is the shake offset currently added to position; TrackPosition subtracts it before
        /// choosing the next one.
        /// </summary>
        Vector2 shift = Vector2.Zero;
        bool oldRegen = false;
        float dist = 0.0f;
        Vector2 u = Vector2.Zero;
        int vtimer = 0;

        public void TrackPosition(Pilot Pilot)
        {
            Vector2 tremorCenter = new Vector2(160, 100);
            rectangle = new Rectangle((int)-position.X - (int)tremorCenter.X, (int)-position.Y - (int)tremorCenter.Y, 320, 200);
            position += velocity;
            Vector2 newPosition = position;
            if (minZoom < 0.5f) minZoom = 0.5f;
            //sprites with respect to zoom have whole number pixel bounds
            Vector2 tremorCenterZoom = new Vector2((int)Math.Ceiling(160f / zoom), (int)Math.Ceiling(100f / zoom));
            // Half-size and size are rounded up. At zoom 1 they are 160 and 320; at zoom 0.75 the
            // half-width is ceil(213.33) = 214 and the width is ceil(426.67) = 427.
            rectangle = new Rectangle((int)-position.X - (int)tremorCenterZoom.X, (int)-position.Y - (int)tremorCenterZoom.Y,
                (int)Math.Ceiling(320f / zoom), (int)Math.Ceiling(200f / zoom));
            //Left
            if (Position.X - tremorCenterZoom.X < lockRectangle.X)
            {
                // Each edge test moves the centre inward by the half-size so the view edge meets
                // the lock edge. With a lock starting at X 0 and a half-width of 160, a centre at
                // 50 becomes 160.
                newPosition.X = lockRectangle.X + tremorCenterZoom.X;
            }
            //Right
            if (Position.X + tremorCenterZoom.X > lockRectangle.X + lockRectangle.Width)
            {
                newPosition.X = lockRectangle.X + lockRectangle.Width - tremorCenterZoom.X;
            }
            //Up
            if (Position.Y - tremorCenterZoom.Y < lockRectangle.Y)
            {
                newPosition.Y = lockRectangle.Y + tremorCenterZoom.Y;
            }
            //Down
            if (Position.Y + tremorCenterZoom.Y > lockRectangle.Y + lockRectangle.Height)
            {
                newPosition.Y = lockRectangle.Y + lockRectangle.Height - tremorCenterZoom.Y;
            }
            // When the lock is narrower than the view, no clamp can fit both edges, so the lock's
            // middle overrides the edge results above.
            if (lockRectangle.Width < rectangle.Width)
            {
                newPosition.X = lockRectangle.X + lockRectangle.Width / 2f;
            }
            if (lockRectangle.Height < rectangle.Height)
            {
                newPosition.Y = lockRectangle.Y + lockRectangle.Height / 2f;
            }

            // Taking out last frame's shift first leaves position unshaken, so the offset is
            // replaced rather than accumulated.
            position -= shift;
            if (timeSpan > 0 || longTremor)
            {
                // This is true for even timeSpan values, so a new offset is drawn every second
                // frame and held in between. In endless mode timeSpan keeps falling below zero and
                // the parity still alternates.
                if (timeSpan / 2.0f == timeSpan / 2)
                {
                    // Next returns an int and dividing by 100 is integer division, so offsets take
                    // whole steps. For tremor 2, Next(0, 400) gives 0 to 399, dividing gives 0 to
                    // 3, and subtracting 2 gives -2 to 1, before multiplying by tremorDirection.
                    shift = new Vector2(random.Next(0, (int)(tremor * 200)) / 100 - tremor, random.Next(0, (int)(tremor * 200)) / 100 - tremor)
                        * tremorDirection;
                }
                timeSpan--;
            }
            else shift = Vector2.Zero;
            position += shift;
        }

        /// <summary>
        /// Clamps position itself into lockRectangle using the fixed zoom-1 half-size of 160 by
        /// 100. For example, a centre at X 50 snaps to 160 when the lock starts at 0.
        /// </summary>
        public void BindPosition ()
        {
            Vector2 tremorCenterZoom = new Vector2(160, 100);
            //Left
            if (position.X - tremorCenterZoom.X < lockRectangle.X)
            {
                position.X = lockRectangle.X + tremorCenterZoom.X;
            }
            //Right
            if (position.X + tremorCenterZoom.X > lockRectangle.X + lockRectangle.Width)
            {
                position.X = lockRectangle.X + lockRectangle.Width - tremorCenterZoom.X;
            }
            //Up
            if (position.Y - tremorCenterZoom.Y < lockRectangle.Y)
            {
                position.Y = lockRectangle.Y + tremorCenterZoom.Y;
            }
            //Down
            if (position.Y + tremorCenterZoom.Y > lockRectangle.Y + lockRectangle.Height)
            {
                position.Y = lockRectangle.Y + lockRectangle.Height - tremorCenterZoom.Y;
            }
            if (lockRectangle.Width < rectangle.Width)
            {
                position.X = lockRectangle.X + lockRectangle.Width / 2f;
            }
            if (lockRectangle.Height < rectangle.Height)
            {
                position.Y = lockRectangle.Y + lockRectangle.Height / 2f;
            }
        }

        /// <summary>
        /// zoom is reset to 1 on every call, so the scale leaves sizes unchanged. The position is
        /// negated and rounded, then shifted by half the viewport. With a 1280 by 720 viewport and
        /// position (400, 300), world (400, 300) maps to (0, 0) and then to (640, 360).
        /// </summary>
        public Matrix Transform(GraphicsDevice GraphicsDevice, Pilot Pilot)
        {
            float viewportWidth = GraphicsDevice.Viewport.Width;
            float viewportHeight = GraphicsDevice.Viewport.Height;
            zoom = 1.0f;
            transform = Matrix.CreateTranslation(new Vector3(new Vector2((int)Math.Round(-position.X), (int)Math.Round(-position.Y)), 0)) *
                Matrix.CreateScale(new Vector3(zoom, zoom, 0)) *
                Matrix.CreateTranslation(new Vector3(viewportWidth * 0.5f, viewportHeight * 0.5f, 0));
            return transform;
        }

        /// <summary>
        /// Draws an integer Bresenham line, placing Pixel unscaled once per step along the longer
        /// axis. The loop stops before x1, so the end point is never drawn and a zero-length line
        /// draws nothing.
        /// </summary>
        public void DrawLine(SpriteBatch SpriteBatch, Texture2D Pixel, Vector2 Point0, Vector2 Point1, Color Colour, float Depth)
        {
            int x0 = (int)Math.Round(Point0.X);
            int x1 = (int)Math.Round(Point1.X);
            int y0 = (int)Math.Round(Point0.Y);
            int y1 = (int)Math.Round(Point1.Y);
            // Steep lines swap axes so x is the longer one; the draw call swaps them back, and the
            // endpoint swap below makes x increase.
            bool steep = (Math.Abs(y1 - y0) > Math.Abs(x1 - x0));
            if (steep)
            {
                Swap(ref x0, ref y0);
                Swap(ref x1, ref y1);
            }
            if (x0 > x1)
            {
                Swap(ref x0, ref x1);
                Swap(ref y0, ref y1);
            }
            int dx, dy, error, yStep, y, x;
            dx = x1 - x0;
            dy = Math.Abs(y1 - y0);
            // error starts at dx/2 and loses dy per step, and y moves when it goes negative. For
            // (0,0) to (4,2), error runs 2, 0, -2 then back to 2, 0, giving pixels (0,0), (1,0),
            // (2,1), (3,1).
            error = dx / 2;
            y = y0;
            if (y0 < y1)
            {
                yStep = 1;
            }
            else yStep = -1;
            x = x0;
            for (; x < x1; x++)
            {
                if (steep)
                {
                    SpriteBatch.Draw(Pixel, new Vector2(y, x), null, Colour, 0, Vector2.Zero, 1f, SpriteEffects.None, Depth);
                }
                else SpriteBatch.Draw(Pixel, new Vector2(x, y), null, Colour, 0, Vector2.Zero, 1f, SpriteEffects.None, Depth);
                error -= dy;
                if (error < 0)
                {
                    y += yStep;
                    error += dx;
                }
            }
        }

        public void Swap(ref int Integer0, ref int Integer1)
        {
            int temp = Integer0;
            Integer0 = Integer1;
            Integer1 = temp;
        }

        /// <summary>
        /// Draws a nine-slice window. The texture is cut into a 3 by 3 grid; corners stay unscaled,
        /// top and bottom edges stretch horizontally, side edges stretch vertically and the centre
        /// stretches both ways, so the window fills Width by Height.
        /// </summary>
        public void DrawWindow(SpriteBatch SpriteBatch, Texture2D Texture, Vector2 Position, int Width, int Height, float Depth)
        {
            Vector2 dim = new Vector2(Texture.Width, Texture.Height) / 3;
            Rectangle[] corners = new Rectangle[9];
            //Upper cases
            corners[0] = new Rectangle(0, 0, (int)dim.X, (int)dim.Y);
            corners[1] = new Rectangle((int)dim.X, 0, (int)dim.X, (int)dim.Y);
            corners[2] = new Rectangle((int)(dim.X * 2), 0, (int)dim.X, (int)dim.Y);
            //Middle cases
            corners[3] = new Rectangle(0, (int)dim.Y, (int)dim.X, (int)dim.Y);
            corners[4] = new Rectangle((int)dim.X, (int)dim.Y, (int)dim.X, (int)dim.Y);
            corners[5] = new Rectangle((int)(dim.X * 2), (int)dim.Y, (int)dim.X, (int)dim.Y);
            //Down cases
            corners[6] = new Rectangle(0, (int)(dim.Y * 2), (int)dim.X, (int)dim.Y);
            corners[7] = new Rectangle((int)dim.X, (int)(dim.Y * 2), (int)dim.X, (int)dim.Y);
            corners[8] = new Rectangle((int)(dim.X * 2), (int)(dim.Y * 2), (int)dim.X, (int)dim.Y);
            Vector2[] scaling = new Vector2[9];
            //Upper cases
            scaling[0] = Vector2.One;
            // This scale stretches one cell across the space between two corners. For a 24-pixel
            // texture dim.X is 8, and a Width of 100 gives (100 - 16) / 8 = 10.5, so the middle
            // spans 84 pixels.
            scaling[1] = new Vector2((Width - dim.X * 2) / dim.X, 1);
            scaling[2] = Vector2.One;
            //Middle cases
            scaling[3] = new Vector2(1, (Height - dim.Y * 2) / dim.Y);
            scaling[4] = new Vector2((Width - dim.X * 2) / dim.X, (Height - dim.Y * 2) / dim.Y);
            scaling[5] = new Vector2(1, (Height - dim.Y * 2) / dim.Y);
            //Down cases
            scaling[6] = Vector2.One;
            scaling[7] = new Vector2((Width - dim.X * 2) / dim.X, 1);
            scaling[8] = Vector2.One;
            Vector2[] offsets = new Vector2[9];
            //Upper cases
            offsets[0] = Position;
            offsets[1] = Position + new Vector2(dim.X, 0);
            // The right column starts one cell in from the right edge, at 100 - 8 = 92 in the
            // example above.
            offsets[2] = Position + new Vector2(Width - dim.X, 0);
            //Middle cases
            offsets[3] = Position + new Vector2(0, dim.Y);
            offsets[4] = Position + new Vector2(dim.X, dim.Y);
            offsets[5] = Position + new Vector2(Width - dim.X, dim.Y);
            //Down cases
            offsets[6] = Position + new Vector2(0, Height - dim.Y);
            offsets[7] = Position + new Vector2(dim.X, Height - dim.Y);
            offsets[8] = Position + new Vector2(Width - dim.X, Height - dim.Y);
            for (int i = 0; i < 9; i++)
            {
                SpriteBatch.Draw(Texture, offsets[i], corners[i], Color.White, 0.0f, Vector2.Zero, scaling[i], SpriteEffects.None, Depth);
            }
        }
    }
}
