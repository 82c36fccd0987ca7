/// <summary>
/// A component pool for ItemBase items, with no added behavior.
/// </summary>
public class ItemPool : ComponentPool<ItemBase>
{
}
