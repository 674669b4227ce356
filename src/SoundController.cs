/*
 * Plays sound effects by name. Each one is loaded from the "sounds/" content folder on its first
 * request and kept in a dictionary, so later calls reuse the loaded effect.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cave
{
    /// <summary>
    /// This is a game component that implements IUpdateable.
    /// </summary>
    public class SoundController : Microsoft.Xna.Framework.GameComponent
    {
        Dictionary<string, SoundEffect> sounds;

        public SoundController(Game game)
            : base(game)
        {
            sounds = new Dictionary<string, SoundEffect>();
        }

        public void Play(string soundName)
        {
            if (sounds.ContainsKey(soundName))
            {
                sounds[soundName].Play();
            }
            else
            {
                // If the load throws, nothing is added to the dictionary, so the next call tries
                // the load again.
                SoundEffect snd = Game.Content.Load<SoundEffect>("sounds/" + soundName);
                sounds.Add(soundName, snd);
                snd.Play();
            }
        }
    }
}
