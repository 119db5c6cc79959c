// Stand-in for SimpleJSON, the JSON helper MainMenu imports: the game uses nothing from it, so the namespace is empty.
namespace SimpleJSON
{
}
