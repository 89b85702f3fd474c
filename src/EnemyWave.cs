using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using Danger;

namespace Danger
{
    /// <summary>
    /// Moves straight down at a fixed speed while its X follows a sine of its Y, weaving across 80
    /// percent of half the screen width.
    /// </summary>
    public class EnemyWave : Enemy
    {
        private float speed;

        public EnemyWave(Animation[] Animations, Vector2 Position, float Speed, int Decay)
            : base(Animations, Position, Decay)
        {
            animations = Animations;
            velocity = new Vector2(0, Speed);
            depth = 0.2f;
            speed = Speed;
            
            collisionRectangle = new Rectangle((int)position.X, (int)position.Y, animations[0].TileWidth, animations[0].TileHeight);
        }

        public override void Update()
        {
        }
        public override void Update(List<Hittable> Hittables)
        {
            animations[0].Update();
            animations[4].Update();
            animations[5].Update();

            // Y feeds Math.Sin directly in radians, so one full weave takes about 6.28 pixels of
            // descent.
            position.Y += speed;
            //The animation used is based of off arbitrary numbers, if the enemie seems to try the animation a bit early or late, just give or lose a few pixels
            // A pending hit flash is kept until it is drawn.
            if (animationIndex == 6) { }
            else if (position.X > (float)Math.Sin(position.Y) * (Controller.screenWidth / 2f * 0.8f) + 1)
                animationIndex = 4;
            else if (position.X < (float)Math.Sin(position.Y) * (Controller.screenWidth / 2f * 0.8f) - 1)
                animationIndex = 5;
            else
                animationIndex = 0;
            position.X = (float)Math.Sin(position.Y) * (Controller.screenWidth / 2f * 0.8f);

            collisionRectangle = new Rectangle((int)position.X, (int)position.Y, collisionRectangle.Width, collisionRectangle.Height);
            CheckHittables(Hittables);
        }
        public override void Draw(SpriteBatch SpriteBatch)
        {
            animations[animationIndex].Draw(SpriteBatch, position, Color.White, 0, 1, depth, false);

            // Slot 6 is the hit flash here, shown for one draw; the base class draw is not called.
            if (animationIndex == 6)
            {
                animationIndex = 0;
            }
        }

        public override void Damage(int Power, Controller Control)
        {
            // The base Damage also spawns three shards and an explosion from slot 3, so two more
            // are added here. It sets its own flash slot 4, so slot 6 is set after it.
            base.Damage(Power, Control);
            animationIndex = 6;

            if (decay <= 0)
            {
                //Center positions of projectile are calculated, aka the velocity
                for (int i = 0; i < 2; i++)
                {
                    Animation[] animations = new Animation[2] { this.animations[1], this.animations[2] };
                    Vector2 projectileVelocity = new Vector2(Controller.random.Next(50) / 10f - 2, Controller.random.Next(50) / 10f - 2) / 2f;

                    Control.AddProjectile(new Projectile(animations, position + projectileVelocity * collisionRectangle.Width / 2, projectileVelocity, -60));
                }
            }
        }
    }
}
