/// <summary>
/// Pool of Enemy components; all of its behaviour comes from ComponentPool&lt;Enemy&gt;.
/// </summary>
public class EnemyPool : ComponentPool<Enemy>
{
}
