// Stand-in for the game's gameplay controls; Instance is null while the game is not in gameplay.
public class GameplayControls
{
    public static GameplayControls Instance;

    public float jumpHeight;
}
