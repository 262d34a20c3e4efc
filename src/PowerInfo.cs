/*
 * Defines five power types and a component that holds a power's type, its rotation and an
 * m_parentRoad reference.
 */
using UnityEngine;

public enum PowerType
{
    kPowerType1,
    kPowerType2,
    kPowerType3,
    kPowerType4,
    kPowerType5,
};

public class PowerInfo : MonoBehaviour 
{
    public GameObject m_parentRoad;
    public PowerType m_type;
    public Quaternion m_rotation;
}
