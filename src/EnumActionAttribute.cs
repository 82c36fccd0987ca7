/*
 * Unity PropertyAttribute for fields or methods that only stores the enum Type passed to its
 * constructor.
 */
using UnityEngine;

[System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Method)]
public class EnumActionAttribute : PropertyAttribute
{
	public System.Type enumType;

	public EnumActionAttribute(System.Type enumType)
	{
		this.enumType = enumType;
	}
}
