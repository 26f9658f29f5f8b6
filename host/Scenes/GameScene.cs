// The Game scene: the battle against the computer or the other player.
namespace Host
{
	public static partial class GameScenes
	{
		static void BuildGame() { }
	}
}
