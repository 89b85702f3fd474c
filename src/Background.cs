/*
 * Draws a layered backdrop with parallax. Each Update keeps the particle alive. Draw moves its
 * position toward the rounded camera position by depthScalar and tints it with fog.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Danger
{
    public class Background : Particle
    {
        protected float depthScalar;
        protected float fog;
        protected Vector2 offset;
        protected Color backgroundColour;

        /// <summary>
        /// Depth is 0.9 plus DepthScalar/100, so a scalar of 1 gives 0.91; offset is captured only
        /// when the scalar is exactly 1.
        /// </summary>
        public Background(Animation Animation, Vector2 Position, float DepthScalar, float Fog, Color BackgroundColour)
            : base(Animation, Position, 0.9f + (DepthScalar / 100), 2)
        {
            depthScalar = DepthScalar;
            fog = Fog;
            backgroundColour = BackgroundColour;
            if (depthScalar == 1)
                offset = position;
        }

        public Background(Color BackgroundColour)
            : base(new Animation(null, Vector2.Zero, 1, 1, 1, 1, 0, false), Vector2.Zero, 0, 2)
        {
            isVisible = false;
        }

        public override void Update()
        {    
            // Resetting to 2 before base decrements it to 1 means the lifespan never reaches 0, so
            // the background stays active.
            lifeSpan = 2;

            base.Update();
        }

        public virtual void Draw(SpriteBatch SpriteBatch, Vector2 CameraPosition, Color Colour)
        {
            if (isVisible)
            {
                Vector2 roundedPosition = new Vector2((int)Math.Round(CameraPosition.X), (int)Math.Round(CameraPosition.Y));
                Vector2 differenceInMovement = this.position - roundedPosition;
                // Example: position (100,0), camera (40,0) and scalar 0.5 give a difference of
                // (30,0), so it draws at (70,0); scalar 0 draws at position, scalar 1 at the
                // camera.
                differenceInMovement *= depthScalar;

                Vector2 newPosition = new Vector2((int)Math.Round(this.position.X - differenceInMovement.X), (int)Math.Round(this.position.Y - differenceInMovement.Y));

                float newFog = 1f;
                if (fog > 0)
                {
                    newFog = fog;
                }

                if (depthScalar == 1) // pan back with the camera movements
                    newPosition += offset;

                animation.Draw(SpriteBatch, newPosition, Colour * newFog, 0, 1, depth - 0.0005f, isMirrored);
            }
        }
    }
}
