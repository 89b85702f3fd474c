/*
 * Ages a sprite by one tick per Update and deactivates it once its lifespan runs out. It moves by
 * adding acceleration to velocity, then velocity to position.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Danger
{
    public class Particle : Sprite
    {
        protected int lifeSpan;
        public int LifeSpan { get { return lifeSpan; } set { lifeSpan = value; } }

        public Particle(Animation Animation,
            Vector2 Position,
            float Depth,
            int LifeSpan)
            : base(Animation,
                Position,
                Depth)
        {
            lifeSpan = LifeSpan;
            isActive = true;
        }

        public override void Update()
        {
            // A LifeSpan of 1 or less deactivates on the first Update, yet movement and animation
            // still advance on that tick.
            lifeSpan -= 1;

            if (lifeSpan <= 0) // too old to exist
                isActive = false;

            velocity += acceleration;

            position += velocity;

            animation.Update();
        }

        public override void Draw(SpriteBatch SpriteBatch)
        {
            base.Draw(SpriteBatch);
        }
    }
}
