/*
 * Chip holds no state and has only an empty constructor, so creating one does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Danger
{
    class Chip
    {
        public Chip()
        {
        }
    }
}
