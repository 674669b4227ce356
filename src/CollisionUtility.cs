/*
 * Static helpers for per-pixel collision. One copies part of a texture into a new render target,
 * another reads a texture into a colour grid indexed [x, y], and the third tests two grids for
 * overlapping opaque pixels, using the matrix that places each grid on screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Cave
{
    public class CollisionUtility : GameComponent
    {
        public CollisionUtility(Game game)
            : base(game)
        {
        }

        public static RenderTarget2D CopyTexture2D(
        GraphicsDevice device,
        Texture2D image,
        Rectangle source)
        {
            Rectangle canvas = new Rectangle(0, 0, source.Width, source.Height);
            // The caller owns the returned render target and must dispose it; the render target is
            // reset to null afterwards so later drawing goes back to the back buffer.
            RenderTarget2D newTex = new RenderTarget2D(device, source.Width, source.Height, true, SurfaceFormat.Color, DepthFormat.None);

            device.SetRenderTarget(newTex);
            SpriteBatch spriteBatch = new SpriteBatch(device);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.Draw(image, canvas, source, Color.White);
            spriteBatch.End();
            spriteBatch.Dispose();
            device.SetRenderTarget(null);

            return newTex;
        }

        public static Color[,] TextureTo2DArray(Texture2D texture)
        {
            Color[] colors1D = new Color[texture.Width * texture.Height];

            texture.GetData(colors1D);

            Color[,] colors2D = new Color[texture.Width, texture.Height];

            for (int texelX = 0; texelX < texture.Width; texelX++)
            {
                for (int texelY = 0; texelY < texture.Height; texelY++)
                {
                    // GetData fills row by row, so texel (x, y) is at x + y * width: in a 4-wide
                    // texture, (1, 2) comes from index 9.
                    colors2D[texelX, texelY] = colors1D[texelX + texelY * texture.Width];
                }
            }

            return colors2D;
        }

        public static Vector2 TexturesCollide(
            Color[,] tex1, Matrix mat1,
            Color[,] tex2, Matrix mat2)
        {
            // mat1 times the inverse of mat2 takes a tex1 texel to screen space and then into
            // tex2's texel space.
            Matrix mat1to2 = mat1 * Matrix.Invert(mat2);

            int width1 = tex1.GetLength(0);
            int height1 = tex1.GetLength(1);
            int width2 = tex2.GetLength(0);
            int height2 = tex2.GetLength(1);

            // Every texel of tex1 is visited, so the cost grows with tex1's area; the first place
            // where both alphas are above zero ends the search.
            for (int x1 = 0; x1 < width1; x1++)
            {
                for (int y1 = 0; y1 < height1; y1++)
                {
                    Vector2 pos1 = new Vector2(x1, y1);
                    Vector2 pos2 = Vector2.Transform(pos1, mat1to2);

                    int x2 = (int)pos2.X;
                    int y2 = (int)pos2.Y;

                    if ((x2 >= 0) && (x2 < width2) && (y2 >= 0) && (y2 < height2))
                    {
                        if (tex1[x1, y1].A > 0 && tex2[x2, y2].A > 0)
                        {
                            // The hit is reported in screen coordinates by transforming the tex1
                            // texel with mat1 alone.
                            return Vector2.Transform(pos1, mat1);
                        }
                    }
                }
            }

            return new Vector2(-1, -1);
        }
    }
}
