/*
 * Merges the keyboard and the first gamepad into one set of boolean game actions that are polled
 * once per frame. Update keeps the previous keyboard and pad snapshots and then reads new ones,
 * and every property reads only these four snapshots, so their values stay fixed between Update
 * calls. Plain properties test whether an input is held in the current snapshot. Press properties
 * test a change from inactive to active across the two snapshots, and Release properties test the
 * reverse. Callers must call Update each frame before reading, and the first call compares against
 * default states.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Danger
{
    public class Input
    {
        private const Keys KEY_FIRE = Keys.X;
        private const Keys KEY_FLIP = Keys.F;
        private const Keys KEY_TOGGLE_MAP = Keys.A;
        private const Keys KEY_SELF_DESTRUCT = Keys.S;
        private const Keys KEY_LEFT = Keys.Left;
        private const Keys KEY_RIGHT = Keys.Right;
        private const Keys KEY_UP = Keys.Up;
        private const Keys KEY_DOWN = Keys.Down;
        private const Keys KEY_JUMP = Keys.Z;
        private const Keys KEY_RETRACT = Keys.C;
        private const Keys KEY_PAUSE = Keys.Space;
        /// <summary>
        /// The back key is the same key as fire, so one keyboard press reports both
        /// PressBack and PressFire.
        /// </summary>
        private const Keys KEY_BACK = Keys.X;
        /// <summary>
        /// The right trigger counts as firing only at 0.9 or above, so a half-pulled trigger at
        /// 0.85 reads as not firing.
        /// </summary>
        private const float fireThreshold = 0.9f;
        /// <summary>
        /// This is a dead zone on each left-stick axis: an X of -0.02 counts as left, while -0.01
        /// counts as neither left nor right.
        /// </summary>
        private const float movementThreshold = 0.015f;

        /// <summary>
        /// The current and previous snapshots are overwritten only by Update, and the edge
        /// properties depend on having both.
        /// </summary>
        private KeyboardState keys, oldKeys;
        private GamePadState pad, oldPad;

        public bool PressBack
        {
            get
            {
                // On the pad, back is the B button, so only the keyboard ties back to fire.
                return (keys.IsKeyDown(KEY_BACK) && !oldKeys.IsKeyDown(KEY_BACK)) || (pad.Buttons.B == ButtonState.Pressed && (oldPad.Buttons.B != ButtonState.Pressed));
            }
        }

        public bool PressPause
        {
            get
            {
                return (keys.IsKeyDown(KEY_PAUSE) && !oldKeys.IsKeyDown(KEY_PAUSE)) || (pad.Buttons.Start == ButtonState.Pressed && (oldPad.Buttons.Start != ButtonState.Pressed));
            }
        }

        public bool PressFire
        {
            get
            {
                // The trigger fires once when it crosses the threshold: going from 0.5 to 0.95
                // makes this true for that frame, and staying at 0.95 the next frame makes it
                // false.
                return (keys.IsKeyDown(KEY_FIRE) && !oldKeys.IsKeyDown(KEY_FIRE))
                       || (pad.Triggers.Right >= fireThreshold && oldPad.Triggers.Right < fireThreshold);
            }
        }

        public bool Fire
        {
            get
            {
                return keys.IsKeyDown(KEY_FIRE) || (pad.Triggers.Right >= fireThreshold);
            }
        }

        public bool ReleaseFire
        {
            get
            {
                // Because && binds tighter than ||, the unparenthesised pad clause is still
                // evaluated as one group.
                return (!keys.IsKeyDown(KEY_FIRE) && oldKeys.IsKeyDown(KEY_FIRE))
                    || pad.Triggers.Right < fireThreshold && oldPad.Triggers.Right >= fireThreshold;
            }
        }

        public bool Jump
        {
            get
            {
                return keys.IsKeyDown(KEY_JUMP) || pad.Buttons.A == ButtonState.Pressed;
            }
        }

        public bool PressJump
        {
            get
            {
                // Jump has a held state plus press and release edges, so a caller can tell a tap
                // from a hold.
                return (keys.IsKeyDown(KEY_JUMP) && !oldKeys.IsKeyDown(KEY_JUMP))
                       || (pad.Buttons.A == ButtonState.Pressed && oldPad.Buttons.A != ButtonState.Pressed);
            }
        }

        public bool ReleaseJump
        {
            get
            {
                return (!keys.IsKeyDown(KEY_JUMP) && oldKeys.IsKeyDown(KEY_JUMP))
                       || (pad.Buttons.A != ButtonState.Pressed && oldPad.Buttons.A == ButtonState.Pressed);
            }
        }

        public bool PressSelfDestruct
        {
            get
            {
                return (keys.IsKeyDown(KEY_SELF_DESTRUCT) && !oldKeys.IsKeyDown(KEY_SELF_DESTRUCT))
                       || (pad.Buttons.X == ButtonState.Pressed && oldPad.Buttons.X != ButtonState.Pressed);
                }
        }

        public bool Left
        {
            get
            {
                // Thumbstick left is a negative X beyond the dead zone.
                return keys.IsKeyDown(KEY_LEFT) || pad.ThumbSticks.Left.X < -movementThreshold;
            }
        }

        public bool PressLeft
        {
            get
            {
                // One stick crossing counts once: if X moves from 0 to -0.5, PressLeft is true on
                // that frame, and ReleaseLeft becomes true when X returns to 0.
                return (keys.IsKeyDown(KEY_LEFT) && !oldKeys.IsKeyDown(KEY_LEFT))
                       || (pad.ThumbSticks.Left.X <= -movementThreshold && oldPad.ThumbSticks.Left.X > -movementThreshold);
            }
        }

        
        public bool ReleaseLeft
        {
            get 
            { 
                return (!keys.IsKeyDown(KEY_LEFT) && oldKeys.IsKeyDown(KEY_LEFT))
                       || (pad.ThumbSticks.Left.X >= -movementThreshold && oldPad.ThumbSticks.Left.X < -movementThreshold);
            }
        }

        public bool Right
        {
            get
            {
                return keys.IsKeyDown(KEY_RIGHT) || pad.ThumbSticks.Left.X > movementThreshold;
            }
        }

        public bool PressRight
        {
            get
            {
                return (keys.IsKeyDown(KEY_RIGHT) && !oldKeys.IsKeyDown(KEY_RIGHT))
                       || (pad.ThumbSticks.Left.X >= movementThreshold && oldPad.ThumbSticks.Left.X < movementThreshold);
            }
        }

        public bool ReleaseRight
        {
            get
            {
                return (!keys.IsKeyDown(KEY_RIGHT) && oldKeys.IsKeyDown(KEY_RIGHT))
                       || (pad.ThumbSticks.Left.X <= movementThreshold && oldPad.ThumbSticks.Left.X > movementThreshold);
            }
        }

        public bool Up
        {
            get
            {
                // Pushing the stick up gives a positive Y, which matches the Up arrow key.
                return keys.IsKeyDown(KEY_UP) || pad.ThumbSticks.Left.Y > movementThreshold;
            }
        }
        
        public bool PressUp
        {
            get
            {
                return (keys.IsKeyDown(KEY_UP) && !oldKeys.IsKeyDown(KEY_UP))
                       || (pad.ThumbSticks.Left.Y >= movementThreshold && oldPad.ThumbSticks.Left.Y < movementThreshold);
            }
        }

        public bool ReleaseUp
        {
            get
            {
                return (!keys.IsKeyDown(KEY_UP) && oldKeys.IsKeyDown(KEY_UP))
                                   || (pad.ThumbSticks.Left.Y <= movementThreshold && oldPad.ThumbSticks.Left.Y > movementThreshold);
            }
        }

        public bool Down
        {
            get
            {
                return keys.IsKeyDown(KEY_DOWN) || pad.ThumbSticks.Left.Y < -movementThreshold;
            }
        }

        public bool PressDown
        {
            get
            {
                return (keys.IsKeyDown(KEY_DOWN) && !oldKeys.IsKeyDown(KEY_DOWN))
                       || (pad.ThumbSticks.Left.Y <= -movementThreshold && oldPad.ThumbSticks.Left.Y > -movementThreshold);
            }
        }

        public bool ReleaseDown
        {
            get
            {
                return (!keys.IsKeyDown(KEY_DOWN) && oldKeys.IsKeyDown(KEY_DOWN))
                                   || (pad.ThumbSticks.Left.Y >= -movementThreshold && oldPad.ThumbSticks.Left.Y < -movementThreshold);
            }
        }

        /// <summary>
        /// The order matters here, because the old snapshots must be saved before new ones are
        /// read. If the saves came after the reads, old would equal new and no Press or Release
        /// property could ever be true. Only the pad for PlayerIndex.One is read.
        /// </summary>
        public void Update()
        {
            this.oldKeys = this.keys;
            this.keys = Keyboard.GetState();
            this.oldPad = this.pad;
            this.pad = GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One);
        }
    }
}
