using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Field)]
public class EnumActionAttribute : PropertyAttribute
{
	public System.Type enumType;

	public EnumActionAttribute(System.Type enumType)
	{
		this.enumType = enumType;
	}
}
