/*
 * Steers a ship made of modules. Each Update takes the ship's bounding box, turret count and
 * remaining time from the live, clipped modules. It then turns directional input into a target
 * velocity that the actual velocity eases toward, and fires one projectile when the ship has no
 * turrets. It keeps the box inside the screen, with the vertical limits following the camera.
 * TimeLeft formats the countdown that Update recomputes, and DrawShip draws a scaled-down preview
 * of every clipped module.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Danger
{
    public class Pilot
    {
        Vector2 position;
        Vector2 velocity;
        /// <summary>
        /// Target velocity, rebuilt from input on every Update; velocity moves toward it by at most
        /// friction per call.
        /// </summary>
        Vector2 toVelocity;

        /// <summary>
        /// Box around the live clipped modules, recomputed at the start of each Update and used for
        /// that call's screen clamping before the move is applied.
        /// </summary>
        Rectangle fullRectangle;
        public Vector2 Position { get { return position; } }
        public Vector2 Velocity { get { return velocity; } }
        public Rectangle FullRectangle { get { return fullRectangle; } }

        float speed;
        public float Speed { get { return speed; } }
        /// <summary>
        /// Largest change velocity can make in one Update; it drops to 0.0125 once time runs out so
        /// the ship coasts to rest.
        /// </summary>
        float friction;

        /// <summary>
        /// Counted in updates, 60 per second as TimeLeft reads it; Update overwrites it with the
        /// largest Decay among live clipped modules, so the constructor's 3600 lasts only until the
        /// first Update.
        /// </summary>
        public int totalTimeLeft;
        public string TimeLeft()
        {


            if (isActive == false)
            {
                return "0:00";
            }
            // Example: 1500 gives 1500 % 3600 / 60 = 25 seconds and (1500 - 25) / 3600 = 0
            // minutes, shown as "0:25"; 3600 gives 0 seconds and 1 minute, "1:00".
            int seconds = totalTimeLeft % 3600 / 60;
            
            int minutes = (totalTimeLeft - seconds) / 3600;
            string secondsString = "";
            // Pads single-digit seconds, so 5 seconds shows as "0:05".
            if (seconds < 10)
            {
                secondsString = "0";
            }
            if (seconds == 0)
            {
                return minutes + ":00";
            }
            return minutes + ":" + secondsString + seconds;
        }

        public bool IsActive { get { return isActive; } }
        /// <summary>
        /// Once Update clears this, only the constructor sets it again.
        /// </summary>
        bool isActive = true;

        Animation[] animations;
        int turretCount;

        public Pilot(Animation[] Animations, Vector2 Position)
        {
            animations = Animations;
            position = Position;
            // With speed 6 and friction 0.25, reaching full speed from rest takes 6 / 0.25 = 24
            // updates.
            speed = 6f;
            friction = 0.25f;

            totalTimeLeft = 3600;
            isActive = true;
        }

        #region Update
        /// <summary>
        /// Counts updates since the last shot and stops at fireTime, so the ship fires on its own
        /// at most once every 20 updates.
        /// </summary>
        protected int timer = 0;
        protected int fireTime = 20;
        public int TurretCount { get { return turretCount; } }
        public void Update(Controller Control, List<Module> Modules, Camera Camera)
        {
            int minWidth = int.MaxValue;
            int maxWidth = int.MinValue;
            int minHeight = int.MaxValue;
            int maxHeight = int.MinValue;
            // Reset on every call, so the turret count and the largest Decay come only from this
            // call's modules; with no live clipped module, totalTimeLeft stays 0 and the ship is
            // deactivated below.
            turretCount = 0;
            totalTimeLeft = 0;
            for (int i = 0; i < Modules.Count; i++)
            {
                if (Modules[i].IsLive && Modules[i].IsClipped)
                {
                    if (Modules[i].Position.X < minWidth)
                    {
                        minWidth = (int)Modules[i].Position.X;
                    }
                    if (Modules[i].Position.X + Modules[i].Rectangle.Width > maxWidth)
                    {
                        maxWidth = (int)Modules[i].Position.X + Modules[i].Rectangle.Width;
                    }
                    if (Modules[i].Position.Y < minHeight)
                    {
                        minHeight = (int)Modules[i].Position.Y;
                    }
                    if (Modules[i].Position.Y + Modules[i].Rectangle.Height > maxHeight)
                    {
                        maxHeight = (int)Modules[i].Position.Y + Modules[i].Rectangle.Height;
                    }
                    if (Modules[i] is ModuleTurret)
                    {
                        turretCount++;
                    }
                    if (totalTimeLeft < Modules[i].Decay)
                    {
                        totalTimeLeft = Modules[i].Decay;
                    }
                }
            }
            // Width is rounded to a multiple of 32 while height stays exact, e.g. a span of 70
            // gives 70 / 32 = 2.19, rounded to 2, so 64.
            fullRectangle = new Rectangle(minWidth, minHeight, (int)(System.Math.Round((0f + maxWidth - minWidth) / 32f) * 32), maxHeight - minHeight);
            toVelocity = Vector2.Zero;
            if (Controller.input.Up)
            {
                toVelocity += new Vector2(0, -1);
            }
            if (Controller.input.Right)
            {
                toVelocity += new Vector2(1, 0);
            }
            if (Controller.input.Down)
            {
                toVelocity += new Vector2(0, 1);
            }
            if (Controller.input.Left)
            {
                toVelocity += new Vector2(-1, 0);
            }
            // Normalizing keeps diagonal input at the same speed: (1, -1) becomes about (4.24,
            // -4.24), length 6.
            if (toVelocity != Vector2.Zero)
            {
                toVelocity = Vector2.Normalize(toVelocity) * speed;
            }
            if (timer < fireTime)
            {
                timer++;
            }
            // The ship fires by itself only when it has no turrets and still has time left.
            if (turretCount == 0 && IsActive)
            {
                if (Controller.input.Fire && timer >= fireTime)
                {
                    Control.Fire();
                    Controller.soundEffects["Pew0"].Play(1f, 0f, 0f);
                    // Because of the break, only the first live clipped module in list order
                    // spawns a shot, and the cooldown restarts there.
                    for (int i = 0; i < Modules.Count; i++)
                    {
                        if (Modules[i].IsLive && Modules[i].IsClipped)
                        {
                            Animation[] animation = { animations[1],
                                                        animations[2]};
                            // The shot starts the tile width plus 2 to the right of the module and
                            // two tile heights above it, and moves 16 units up per update.
                            Projectile projectile = new Projectile(
                                                            animation,
                                                            Modules[i].Position + new Vector2(animations[0].TileWidth + 2, -animations[0].TileHeight - animations[1].TileHeight),
                                                            new Vector2(0, -16),
                                                            2);
                            projectile.IsFriendly = true;
                            Control.AddProjectile(projectile);
                            timer = 0;
                            break;
                        }
                    }

                }
            }
            // When time runs out, the target becomes zero and the low friction makes the ship
            // drift to a stop: from speed 6 it takes 6 / 0.0125 = 480 updates.
            if (totalTimeLeft == 0)
            {
                toVelocity = Vector2.Zero;
                friction = 0.0125f;
                isActive = false;
            }
            // Moves velocity a fixed friction-sized step along the difference toward the target.
            if ((toVelocity - velocity).Length() > friction)
            {
                velocity += Vector2.Normalize(toVelocity - velocity) * friction;
            }
            else
            {
                // Within one step, velocity settles on toVelocity instead of overshooting it.
                velocity = toVelocity;
            }
            if (velocity.Length() < friction && toVelocity == Vector2.Zero)
            {
                velocity = Vector2.Zero;
            }
            // Horizontal limits are centred on world x = 0 and ignore the camera; the box edge is
            // placed exactly on the limit by keeping the box's offset from position, and
            // horizontal velocity is zeroed.
            if ((fullRectangle.Left + velocity.X < Controller.screenWidth / -2))
            {
                velocity.X = 0;
                position.X = Controller.screenWidth / -2 - (fullRectangle.Left - position.X);
            }
            if ((fullRectangle.Right + velocity.X > Controller.screenWidth / 2))
            {
                velocity.X = 0;
                position.X = Controller.screenWidth / 2 - (fullRectangle.Right - position.X);
            }
            // Vertical limits are measured from Camera.Position.Y, so the box stays inside the
            // visible strip as the camera moves.
            if (fullRectangle.Top + velocity.Y - Camera.Position.Y < Controller.screenHeight / -2)
            {
                velocity.Y = 0;
                position.Y = Camera.Position.Y + Controller.screenHeight / -2 - (fullRectangle.Top - position.Y);
            }
            if (fullRectangle.Bottom + velocity.Y - Camera.Position.Y > Controller.screenHeight / 2)
            {
                velocity.Y = 0;
                position.Y = Camera.Position.Y + Controller.screenHeight / 2 - (fullRectangle.Bottom - position.Y);
            }
            // screenSpeed is added after the clamps, so scrolling still carries the ship even when
            // its velocity was zeroed at an edge.
            position += velocity + Controller.screenSpeed;
        }
        #endregion

        public void DrawShip(SpriteBatch SpriteBatch, List<Module> Modules, Vector2 Position, Rectangle Rectangle, float Depth)
        {
            // Side length of one 32-unit module in the preview; it starts at half scale.
            float size = 16;
            int minWidth = int.MaxValue;
            int maxWidth = int.MinValue;
            int minHeight = int.MaxValue;
            int maxHeight = int.MinValue;
            for (int i = 0; i < Modules.Count; i++)
            {
                // Unlike Update, this also counts clipped modules that are not live, so dead
                // modules still appear in the preview.
                if (Modules[i].IsClipped)
                {
                    if (Modules[i].Position.X < minWidth)
                    {
                        minWidth = (int)Modules[i].Position.X;
                    }
                    if (Modules[i].Position.X + Modules[i].Rectangle.Width > maxWidth)
                    {
                        maxWidth = (int)Modules[i].Position.X + Modules[i].Rectangle.Width;
                    }
                    if (Modules[i].Position.Y < minHeight)
                    {
                        minHeight = (int)Modules[i].Position.Y;
                    }
                    if (Modules[i].Position.Y + Modules[i].Rectangle.Height > maxHeight)
                    {
                        maxHeight = (int)Modules[i].Position.Y + Modules[i].Rectangle.Height;
                    }
                }
            }
            Rectangle scaledBoundary = new Rectangle(minWidth, minHeight, (int)(System.Math.Round((0f + maxWidth - minWidth) / 32f) * 32), maxHeight - minHeight);
            // Halves the scale until the preview fits half the target area, e.g. a 320-high ship
            // gives 10 * 16 = 160 > 100 for a 200-high area, then the halved 160 / 32 * 16 = 80
            // fits at size 8.
            while (scaledBoundary.Height / 32f * 16 > Rectangle.Height / 2f || scaledBoundary.Width / 32f * 16 > Rectangle.Width / 2f)
            {
                scaledBoundary.Height = scaledBoundary.Height / 2;
                scaledBoundary.Width = scaledBoundary.Width / 2;
                // The box and the square size halve together, so modules and the gaps between them
                // shrink evenly.
                size /= 2;
            }
            for (int i = 0; i < Modules.Count; i++)
            {
                if (Modules[i].IsClipped)
                {
                    // Offset / 32 * size maps the 32-unit module grid onto the preview, e.g.
                    // offset (64, 32) at size 8 lands at (16, 8) from Position; only the target
                    // Rectangle's size matters, not its location.
                    SpriteBatch.Draw(Controller.pixel,
                                        Position + Modules[i].Offset / 32 * size,
                                        null,
                                        Color.White,
                                        0,
                                        Vector2.Zero,
                                        new Vector2(size, size),
                                        SpriteEffects.None,
                                        Depth);
                }
            }
        }
    }
}
