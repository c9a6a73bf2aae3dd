// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, which MonoGame lacks: the game
// names it and calls nothing in it.
namespace Microsoft.Xna.Framework.GamerServices
{
}
