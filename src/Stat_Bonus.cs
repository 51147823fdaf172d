/// <summary>
/// Pairs a normal stat with a bonus stat used alongside it.
/// </summary>
public class Stat_Bonus : UnityEngine.MonoBehaviour
{
    public Stat_Target Normal;

    public Stat_Target Bonus;
}
