// Stand-in for the Rewired input package: called when the controller a player last used changes.
namespace Rewired
{
    public delegate void PlayerActiveControllerChangedDelegate(Player player, Controller controller);
}
