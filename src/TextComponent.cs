/*
 * Draws one line of text in a named font, position and colour, loading the font when the component
 * is initialized. Draw calls DrawString without Begin, so it relies on a batch the caller has
 * already opened, such as the one Cave.Draw starts; birthTime, maxLifespan and textSpeed are read
 * only by TextPopupComponent.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Cave
{
    public class TextComponent : DrawableGameComponent
    {
        public static string SMALL_FONT = "font_cave_small";
        public static string LARGE_FONT = "font_cave_LARGE";

        private string selectFont;

        protected SpriteBatch spriteBatch;
        public SpriteFont font { get; set; }
        public string text { get; set; }
        public Vector2 position { get; set; }
        public Color color { get; set; }
        public float birthTime { get; set; }
        public float maxLifespan { get; set; }
        public float textSpeed { get; set; }

        public TextComponent(Game game, SpriteBatch spriteBatch, string selectFont)
            : base(game)
        {
            this.spriteBatch = spriteBatch;
            this.selectFont = selectFont;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {

            // The font name is appended to "fonts/", so SMALL_FONT loads fonts/font_cave_small.
            font = Game.Content.Load<SpriteFont>("fonts/" + selectFont);
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.DrawString(font, text, position, color);
            base.Draw(gameTime);
        }

    }
}
