/*
 * A base drawable holding position, velocity, acceleration, scale, tint, depth, rotation and
 * mirroring, all settable through properties. Update integrates motion one frame at a time and
 * advances the animation; Draw rounds the position to whole pixels and draws only while the sprite
 * is visible. Every constructor starts the sprite at rest, unscaled, visible and active, with
 * depth and mirroring left at 0 and false unless passed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Danger
{
    public class Sprite
    {
        //Fundamental fields
        protected Vector2 position, velocity, acceleration, scale;
        protected Animation animation;
        protected Color colour = Color.White;
        protected float depth;
        protected bool isVisible, isMirrored;
        protected float rotation;
        private int timeLeft;
        protected bool isActive;

        //Fundamental properties
        public bool IsActive { get { return isActive; } set { isActive = value; } }
        public Animation Animation { get { return animation; } set { animation = value; } }
        public Vector2 Position { get { return position; } set { position = value; } }
        public Vector2 Velocity { get { return velocity; } set { velocity = value; } }
        public Vector2 Acceleration { get { return acceleration; } set { acceleration = value; } }
        public Vector2 Scale { get { return scale; } set { scale = value; } }
        public Color Colour { get { return colour; } set { colour = value; } }
        public float Depth { get { return depth; } set { depth = value; } }
        public int TimeLeft { get { return timeLeft; } set { timeLeft = value; } }
        public bool IsVisible { get { return isVisible; } set { isVisible = value; } }
        public bool IsMirrored { get { return isMirrored; } set { isMirrored = value; } }
        public float Rotation { get { return rotation; } set { rotation = value; } }
        
        /// <summary>
        /// Wraps the whole texture in an Animation sized to the texture, so a plain image is drawn
        /// through the same Animation path as animated sprites.
        /// </summary>
        public Sprite(Texture2D Texture, Vector2 Position)
        {
            animation = new Animation(Texture, Vector2.Zero, Texture.Width, Texture.Height, Texture.Width, Texture.Height, 0, false);
            position = Position;
            velocity = Vector2.Zero;
            acceleration = Vector2.Zero;
            scale = Vector2.One;
            isVisible = true;
            isActive = true;
        }
        public Sprite(Animation Animation, Vector2 Position)
        {
            animation = Animation;
            position = Position;
            velocity = Vector2.Zero;
            acceleration = Vector2.Zero;
            scale = Vector2.One;
            isVisible = true;
            isActive = true;
        }
        public Sprite(Animation Animation, Vector2 Position, float Depth)
        {
            animation = Animation;
            position = Position;
            scale = Vector2.One;
            depth = Depth;
            velocity = Vector2.Zero;
            acceleration = Vector2.Zero;
            isVisible = true;
            isActive = true;
        }
        public Sprite(Animation Animation, Vector2 Position, float Depth, bool IsMirrored)
        {
            animation = Animation;
            position = Position;
            velocity = Vector2.Zero;
            acceleration = Vector2.Zero;
            scale = Vector2.One;
            depth = Depth;
            isMirrored = IsMirrored;
            isVisible = true;
            isActive = true;
        }

        public virtual void Update()
        {
            // Velocity takes the acceleration before position moves, so acceleration shows in the
            // same frame. From rest with acceleration (0, 1), the first update moves the sprite 1
            // unit in Y and the second moves it 2 more.
            velocity += acceleration;
            position += velocity;
            animation.Update();
        }

        public virtual void Draw(SpriteBatch SpriteBatch)
        {
            // Math.Round rounds midpoints to even by default, so an X of 2.5 draws at 2 and 3.5
            // draws at 4; the stored position keeps its fraction.
            Vector2 actualPosition = new Vector2((int)Math.Round(position.X), (int)Math.Round(position.Y));
            if (isVisible == true)
            {
                animation.Draw(SpriteBatch, actualPosition, colour, rotation, scale, depth, isMirrored);
            }
        }
    }
}
