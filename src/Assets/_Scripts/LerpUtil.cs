// The game's own easing value under its global name, as EnemyStatusDispScript and ScoreDispScript call it: Util.LerpUtil
public class LerpUtil : Util.LerpUtil
{
}
