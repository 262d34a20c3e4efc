/*
 * Holds one achievement's index, title texts and required counts, as plain fields with no
 * behaviour.
 */
using UnityEngine;

public class Achievement
{
    public int m_index;
    public string m_title;
    public string m_subTitle;
    public int m_coinsRequired;
    public int m_scoreRequired;
    public int m_distanceRequired;
    public int m_flyingPowerRequired;
    public int m_magnetPowerRequired;
}
