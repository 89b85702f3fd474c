/*
 * Cuts a rectangular strip of a texture into equal tiles, steps through them as frames on a tick
 * counter, and draws the current frame. The constructors build the list of source rectangles once,
 * relative to the strip's top-left corner. Update must be called once per game tick to move
 * imageIndex. Each Draw call then offsets the chosen rectangle by tilePosition to find it inside
 * the texture. Timer and ImageIndex are public, so callers can reset or jump playback between
 * updates.
 */
using System.Collections.Generic;
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Danger
{
    public class Animation
    {
        /// <summary>
        /// Index into sprites of the frame to draw; Update keeps it between 0 and sprites.Count -
        /// 1.
        /// </summary>
        protected int imageIndex;

        protected List<Rectangle> sprites;

        protected Texture2D texture;
        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        /// <summary>
        /// Top-left corner of the strip inside the texture, added to every frame rectangle at draw
        /// time, so several strips can share one texture.
        /// </summary>
        protected Vector2 tilePosition;

        public Vector2 TilePosition
        {
            get { return tilePosition; }
            set { tilePosition = value; }
        }

        /// <summary>
        /// Pivot passed to SpriteBatch.Draw, in frame pixels, about which the frame is rotated and
        /// scaled.
        /// </summary>
        protected Vector2 origin;

        protected int tileWidth;

        public int TileWidth
        {
            get { return tileWidth; }
        }

        protected int tileHeight;

        public int TileHeight
        {
            get { return tileHeight; }
        }

        protected int stripWidth;

        protected int stripHeight;

        /// <summary>
        /// Ticks per frame; the sign gives the direction, and 0 advances one frame on every tick.
        /// </summary>
        protected int imageSpeed;

        protected bool isLooping;

        protected int timer;

        public int ImageIndex
        {
            get { return imageIndex; }
            set { imageIndex = value; }
        }

        public int Timer
        {
            get { return timer; }
            set { timer = value; }
        }

        public int ImageSpeed
        {
            get { return imageSpeed; }
            set { imageSpeed = value; }
        }

        public int StripWidth
        {
            get { return stripWidth; }
        }

        /// <summary>
        /// Slices the strip into tiles row by row, left to right. Integer division drops partial
        /// tiles, so a 100 by 32 strip of 32 by 32 tiles gives 3 frames. TileWidth and TileHeight
        /// must be nonzero.
        /// </summary>
        public Animation(Texture2D Texture, Vector2 TilePosition, Vector2 Origin, int TileWidth, int TileHeight, int StripWidth, int StripHeight, int ImageSpeed, bool IsLooping)
        {
            texture = Texture;
            tileWidth = TileWidth;
            tileHeight = TileHeight;
            stripWidth = StripWidth;
            stripHeight = StripHeight;
            imageSpeed = ImageSpeed;
            isLooping = IsLooping;
            tilePosition = TilePosition;
            origin = Origin;
            imageIndex = 0;

            sprites = new List<Rectangle>();

            for (int y = 0; y < StripHeight / TileHeight; y++)
            {
                for (int x = 0; x < StripWidth / TileWidth; x++)
                {
                    sprites.Add(new Rectangle(x * tileWidth, y * tileHeight, tileWidth, tileHeight));
                }
            }
        }

        /// <summary>
        /// Same slicing as the other constructor, with the strip taken from the texture's top-left
        /// corner.
        /// </summary>
        public Animation(Texture2D Texture, Vector2 Origin, int TileWidth, int TileHeight, int StripWidth, int StripHeight, int ImageSpeed, bool IsLooping)
        {
            texture = Texture;
            tileWidth = TileWidth;
            tileHeight = TileHeight;
            stripWidth = StripWidth;
            stripHeight = StripHeight;
            imageSpeed = ImageSpeed;
            isLooping = IsLooping;
            origin = Origin;
            imageIndex = 0;
            tilePosition = Vector2.Zero;

            sprites = new List<Rectangle>();

            for (int y = 0; y < StripHeight / TileHeight; y++)
            {
                for (int x = 0; x < StripWidth / TileWidth; x++)
                {
                    sprites.Add(new Rectangle(x * tileWidth, y * tileHeight, tileWidth, tileHeight));
                }
            }
        }

        /// <summary>
        /// Counts ticks and moves one frame once the count reaches the absolute speed. With
        /// imageSpeed 3 the frame changes on every third call, and with -3 it steps backwards at
        /// the same rate. Past either end, a looping animation wraps to the other end, while a
        /// non-looping one stays on the last frame reached.
        /// </summary>
        public virtual void Update()
        {
            timer++;

            if (timer >= Math.Abs(imageSpeed) || imageSpeed == 0)
            {
                timer = 0;

                if (imageSpeed < 0) { imageIndex--; }
                else { imageIndex++; }

                if (imageIndex >= sprites.Count)
                {
                    if (isLooping) { imageIndex = 0; }
                    else { imageIndex = sprites.Count - 1; }
                }

                if (imageIndex <= -1)
                {
                    if (isLooping) { imageIndex = sprites.Count - 1; }
                    else { imageIndex = 0; }
                }
            }
        }

        public virtual void Draw(SpriteBatch SpriteBatch, Vector2 Position, Color Colour, float Rotation, float Scale, float Depth, bool IsMirrored)
        {
            SpriteEffects spriteEffects = SpriteEffects.None;
            if (IsMirrored) spriteEffects = SpriteEffects.FlipHorizontally;

            // A negative index, which the ImageIndex setter allows, draws nothing.
            if (imageIndex >= 0)
            {
                Rectangle spriteRectangle = new Rectangle(sprites[imageIndex].X + (int)tilePosition.X, sprites[imageIndex].Y + (int)tilePosition.Y, sprites[imageIndex].Width, sprites[imageIndex].Height);
                SpriteBatch.Draw(texture, Position, spriteRectangle, Colour, Rotation, origin, Scale, spriteEffects, Depth);
            }
        }

        public virtual void Draw(SpriteBatch SpriteBatch, Vector2 Position, Color Colour, float Rotation, Vector2 Scale, float Depth, bool IsMirrored)
        {
            SpriteEffects spriteEffects = SpriteEffects.None;
            if (IsMirrored) spriteEffects = SpriteEffects.FlipHorizontally;

            // Same as the other overload, but with separate horizontal and vertical scale.
            Rectangle spriteRectangle = new Rectangle(sprites[imageIndex].X + (int)tilePosition.X, sprites[imageIndex].Y + (int)tilePosition.Y, sprites[imageIndex].Width, sprites[imageIndex].Height);
            SpriteBatch.Draw(texture, Position, spriteRectangle, Colour, Rotation, origin, Scale, spriteEffects, Depth);
        }
    }
}
