/*
 * Base for game objects that carry a position, a collision rectangle and a decay value acting as
 * remaining durability. Update rebuilds the rectangle from the current position, and the list
 * overload then runs CheckHittables, an empty hook for subclasses. Damage lowers decay and makes
 * the object inactive once decay reaches zero.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Danger
{
    public class Hittable
    {
        protected Vector2 position;

        protected Rectangle collisionRectangle;
        public Rectangle CollisionRectangle
        {
            get { return collisionRectangle; }
        }

        protected int decay;

        protected bool isActive;

        public Vector2 Position
        {
            get { return position; }
        }

        public bool IsActive
        {
            get { return isActive; }
        }

        public int Decay
        {
            get { return decay; }
        }

        /// <summary>
        /// Leaves position and collisionRectangle at their zero defaults, so the rectangle has no
        /// size until a subclass sets one.
        /// </summary>
        public Hittable()
        {
            decay = 0;
            isActive = true;
        }

        public Hittable(Vector2 Position, int Width, int Height, int Decay)
        {
            position = Position;
            collisionRectangle = new Rectangle((int)position.X, (int)position.Y, Width, Height);
            decay = Decay;
            isActive = true;
        }

        public virtual void Update()
        {
            // The position is truncated to whole pixels; width and height carry over unchanged.
            collisionRectangle = new Rectangle((int)position.X, (int)position.Y, collisionRectangle.Width, collisionRectangle.Height);
        }

        public virtual void Update(List<Hittable> Hittables)
        {
            collisionRectangle = new Rectangle((int)position.X, (int)position.Y, collisionRectangle.Width, collisionRectangle.Height);
            CheckHittables(Hittables);
        }

        public virtual void CheckHittables(List<Hittable> Hittables)
        {

        }

        public virtual void Draw(SpriteBatch SpriteBatch)
        {
        }

        /// <summary>
        /// Negative power is cleared to 0 except for Module objects, whose decay it raises: decay
        /// 10 with power -3 becomes 13. Otherwise decay 10 with power 4 becomes 6, and power of 10
        /// or more sets decay to 0 and deactivates.
        /// </summary>
        public virtual void Damage(int Power)
        {
            if (Power < 0)
            {
                if (this is Module) { }
                else { Power = 0; }
            }
            if (decay > Power) { decay -= Power; }
            else { decay = 0; isActive = false; }
        }

        public virtual void Damage(int Power, Controller Control)
        {
            if (Power < 0)
            {
                // A Module that gains decay also plays a pickup sound and adds a particle at its
                // position through the controller.
                if (this is Module)
                {
                    Controller.soundEffects["Pickup0"].Play(1, 0, 0);
                    Control.AddParticle(new Particle(Controller.animationPlusTime, position, -0.4f, 30));
                }
                else { Power = 0; }
            }
            if (decay > Power) { decay -= Power; }
            else { decay = 0; isActive = false; }
        }
    }
}
