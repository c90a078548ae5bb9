// Stand-in namespaces of outside libraries that the scripts name in a `using` but take nothing from.
namespace GooglePlayGames.BasicApi.SavedGame
{
}
