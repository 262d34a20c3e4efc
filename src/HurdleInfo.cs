/*
 * Marks a hurdle with one of six types and its parent road, which is null by default.
 */
using UnityEngine;

public enum HurdleType
{
	kType1,
	kType2,
	kType3,
	kType4,
	kType5,
	kType6,
};

public class HurdleInfo : MonoBehaviour 
{
	public HurdleType m_type;
	public GameObject m_parentRoad = null;
}
