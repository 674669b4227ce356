/*
 * Manages short-lived floating text. AddTextPopup builds a TextComponent, initializes it so its
 * font loads, and stamps it with the current game time. Update moves each popup upward and drops
 * the ones older than their lifespan, and DrawTextPopup draws the rest into the caller's open
 * sprite batch. Popups are never added to Components, so these two methods are their only update
 * and draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Cave
{
    public class TextPopupComponent : DrawableGameComponent
    {
        private Game game;
        private SpriteBatch spriteBatch;

        private List<TextComponent> textPopupList = new List<TextComponent>();
        
        public TextPopupComponent(Game game, SpriteBatch spriteBatch) : base(game)
        {
            this.spriteBatch = spriteBatch;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        public void AddTextPopup(string font, Vector2 position, Color color, string text, float maxLifespan, float speed, GameTime gameTime)
        {
            TextComponent newTextPopup = new TextComponent(Game, spriteBatch, font);
            newTextPopup.Initialize();
            newTextPopup.position = position;
            newTextPopup.color = color;
            newTextPopup.text = text;
            // Birth time and lifespan are both in milliseconds of total game time.
            newTextPopup.birthTime = (float)gameTime.TotalGameTime.TotalMilliseconds;
            newTextPopup.maxLifespan = maxLifespan;
            newTextPopup.textSpeed = speed;
            

            textPopupList.Add(newTextPopup);
        }

        public override void Update(GameTime gameTime)
        {
            float timeNow = (float)gameTime.TotalGameTime.TotalMilliseconds;
            // The loop runs backwards so RemoveAt skips no popup.
            for (int i = textPopupList.Count - 1; i >= 0; i--)
            {
                TextComponent item = textPopupList[i];
                float age = timeNow - item.birthTime;

                // A 500 ms popup born at 10000 ms is dropped on the first update after 10500 ms.
                if (age > item.maxLifespan)
                {
                    textPopupList.RemoveAt(i);
                    
                    continue;
                }

                // The rise is per update, not per second: a speed of 2 moves the text 2 pixels up
                // each update.
                item.position = new Vector2(
                    item.position.X,
                    item.position.Y - item.textSpeed);

                textPopupList[i] = item;
            }

            base.Update(gameTime);
        }

        public void DrawTextPopup(GameTime gameTime)
        {
            for (int i = 0; i < textPopupList.Count; ++i)
            {
                TextComponent item = textPopupList[i];
                spriteBatch.DrawString(item.font, item.text, item.position, item.color);
            }
        }
    }
}
