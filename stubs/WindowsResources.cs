// Stand-in for the phone's System.Windows.Resources, which .NET lacks: the game names it
// and calls nothing in it.
namespace System.Windows.Resources
{
}
